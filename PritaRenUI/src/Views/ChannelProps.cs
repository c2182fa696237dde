/*
 * Edits the range, subtrim and reverse settings of one channel from a channel-group view model and
 * mirrors them on a monitor slider. SetViewModel must run first: it builds the tabs that choose
 * the channel index, loads that channel into the controls, then wires the controls to write
 * changes back into the selected channel. Property-change handlers on the selected channel and on
 * the view model keep the monitor in step, and switching tabs reloads every control for the new
 * channel. Attaching and detaching add and remove those handlers, each add preceded by a remove so
 * none is attached twice.
 */
using System.ComponentModel;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;

namespace PritaRen.UI.Views
{
  public class ChannelProps : LinearLayout
  {
    #region Fields
    private Fragment _fragment;
    private ChannelGroupViewModel _vm;
    private TabControl _tabs;
    private int _channelIndex;
    private MonitorSlider _monitor;
    private Slider _stSlider;
    private Slider _lSlider;
    private Slider _hSlider;
    private Switch _revSwitch;
    /// <summary>
    /// Three labels for low, center and high; the first character of each also labels the monitor.
    /// </summary>
    private string[] _rangeLabels;
    #endregion

    #region Constructor
    public ChannelProps(Context context, IAttributeSet attrs) : base(context, attrs)
    {
      Orientation = Orientation.Vertical;
      LayoutInflater.FromContext(context).Inflate(Resource.Layout.ChannelProps, this, true);
      _monitor = FindViewById<MonitorSlider>(Resource.Id.ChannelPropsMonitor);
      _hSlider = FindViewById<Slider>(Resource.Id.ChannelPropsHighSlider);
      _lSlider = FindViewById<Slider>(Resource.Id.ChannelPropsLowSlider);
      _stSlider = FindViewById<Slider>(Resource.Id.ChannelPropsSubtrimSlider);
      _revSwitch = FindViewById<Switch>(Resource.Id.ChannelPropsReverse);
    }
    #endregion
    #region Protected methods

	protected override void OnAttachedToWindow()
	{
			base.OnAttachedToWindow();
			// Adds back the handlers that OnDetachedFromWindow removed; the first attach can come
			// before SetViewModel.
			if (_vm == null)
				return;
			// Removing before adding keeps a handler from being attached twice when the view is
			// reattached.
			_vm.Channels[_channelIndex].PropertyChanged -= HandleChannelPropertyChanged;
			_vm.Channels[_channelIndex].PropertyChanged += HandleChannelPropertyChanged;
			_vm.PropertyChanged -= ViewModel_PropertyChanged;
			_vm.PropertyChanged += ViewModel_PropertyChanged;
	}

	/// <summary>
	/// Unsubscribes from every channel, not only the selected one, since tab switches can have
	/// subscribed several.
	/// </summary>
	protected override void OnDetachedFromWindow()
	{
			foreach (var channel in _vm.Channels)
				channel.PropertyChanged -= HandleChannelPropertyChanged;
			_vm.PropertyChanged -= ViewModel_PropertyChanged;
	}
    #endregion
    #region Public methods
    /// <summary>
    /// The view model must be a ChannelGroupViewModel or the cast throws InvalidCastException. The
    /// call order matters: BindChannelTabs sets _channelIndex before BindChannelProperties reads
    /// it.
    /// </summary>
    public void SetViewModel(Fragment parentFragment, string[] rangeLabels, PritaRenViewModel viewModel)
    {
      _fragment = parentFragment;
      _rangeLabels = rangeLabels;
      _vm = (ChannelGroupViewModel)viewModel;

      BindChannelTabs();
      BindChannelProperties();
      RegisterEventHandlers();
    }
    #endregion
    #region Private Methods
    private void RegisterEventHandlers()
    {
      // Each control writes its value into whichever channel is selected when it fires; slider
      // values are truncated to int.
      _hSlider.CurrentValueChanged += (s, a) => _vm.Channels[_channelIndex].HighPercent = (int)_hSlider.CurrentValue;
      _lSlider.CurrentValueChanged += (s, a) => _vm.Channels[_channelIndex].LowPercent = (int)_lSlider.CurrentValue;
      _stSlider.CurrentValueChanged += (s, a) => _vm.Channels[_channelIndex].SubtrimValue = (int)_stSlider.CurrentValue;
      _revSwitch.CheckedChange += (s, a) => _vm.Channels[_channelIndex].ReverseChannel = _revSwitch.Checked;
    }
    private void BindChannelTabs()
    {
      _tabs = FindViewById<TabControl>(Resource.Id.ChannelPropsTabs);
      _tabs.TabLabels = MakeTabLabels();
      _tabs.SelectedIndex = 0;
      _channelIndex = _tabs.SelectedIndex;
      // An aux setup model fixes the channel to its own ChannelIndex and hides the tabs; a single
      // channel also hides them, otherwise one tab per channel is shown.
      if(_vm is SetupAuxViewModel)
      {
        _channelIndex = ((SetupAuxViewModel)_vm).ChannelIndex;
        _tabs.Visibility = ViewStates.Gone;
      }
      else if(_vm.Channels.Count == 1)
        _tabs.Visibility = ViewStates.Gone;
      else
        _tabs.TabsCount = _vm.Channels.Count;
      _tabs.SelectedIndexChanged += HandleSelectedTabChanged;

      _vm.Channels[_channelIndex].PropertyChanged -= HandleChannelPropertyChanged;
      _vm.Channels[_channelIndex].PropertyChanged += HandleChannelPropertyChanged;
    }

    /// <summary>
    /// Reads from the selected channel rather than the sender, and matches names by substring, so
    /// any property whose name contains one of these words triggers the update.
    /// </summary>
    private void HandleChannelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      SollazaLogger.WriteLine("hcpc: Name = " + e.PropertyName);
      if(e.PropertyName.Contains("ReverseChannel"))
      {
        // set the labels properly
        _monitor.ReverseLabels = _vm.Channels[_channelIndex].ReverseChannel;
        // When reversed, the low slider takes the high label and the high slider the low one; the
        // subtrim ends follow the same swap.
        _lSlider.Label = _vm.Channels[_channelIndex].ReverseChannel ? _rangeLabels[2] : _rangeLabels[0];
        _hSlider.Label = _vm.Channels[_channelIndex].ReverseChannel ? _rangeLabels[0] : _rangeLabels[2];
        _stSlider.LeftLabel = _lSlider.Label;
        _stSlider.RightLabel = _hSlider.Label;
      }
      else if(e.PropertyName.Contains("HighPercent"))
        _monitor.HighPercent = _vm.Channels[_channelIndex].HighPercent;
      else if(e.PropertyName.Contains("LowPercent"))
        _monitor.LowPercent = _vm.Channels[_channelIndex].LowPercent;
      else if(e.PropertyName.Contains("SubtrimValue"))
        _monitor.SubtrimValue = _vm.Channels[_channelIndex].SubtrimValue;
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if(e.PropertyName.Contains("OutputMonitor"))
      {
        // Index 0 uses the first monitor value, 1 the second, and any other index the third.
        if(_channelIndex == 0)
          _monitor.CurrentPercent = _vm.FirstOutputMonitor;
        else if(_channelIndex == 1)
          _monitor.CurrentPercent = _vm.SecondOutputMonitor;
        else
          _monitor.CurrentPercent = _vm.ThirdOutputMonitor;
      }
    }
    private string[] MakeTabLabels()
    {
      // Each tab label is the abbreviation at the channel's ServoNumber, so a channel with
      // ServoNumber 2 gets the third entry of the resource array.
      string[] allAbrevs = Resources.GetStringArray(Resource.Array.RxChannelAbbrs);
      var abrevs = new string[_vm.Channels.Count];
      for(int x = 0; x < _vm.Channels.Count; x++)
        abrevs[x] = allAbrevs[_vm.Channels[x].ServoNumber];
      return abrevs;
    }

    private void HandleSelectedTabChanged(object sender, System.EventArgs e)
    {
      // Subscribes the newly selected channel and reloads all controls from it.
      _channelIndex = _tabs.SelectedIndex;
      _vm.Channels[_channelIndex].PropertyChanged -= HandleChannelPropertyChanged;
      _vm.Channels[_channelIndex].PropertyChanged += HandleChannelPropertyChanged;
      BindChannelProperties();
    }

    /// <summary>
    /// Pushes the selected channel's values and the matching output monitor value into the monitor
    /// and the controls.
    /// </summary>
    private void BindChannelProperties()
    {
      int outputMon;

      if(_channelIndex == 0)
        outputMon = _vm.FirstOutputMonitor;
      else if(_channelIndex == 1)
        outputMon = _vm.SecondOutputMonitor;
      else
        outputMon = _vm.ThirdOutputMonitor;

      _monitor.HighPercent = _vm.Channels[_channelIndex].HighPercent;
      _monitor.LowPercent = _vm.Channels[_channelIndex].LowPercent;
      _monitor.SubtrimValue = _vm.Channels[_channelIndex].SubtrimValue;
      _monitor.CurrentPercent = outputMon;

      _hSlider.CurrentValue = _vm.Channels[_channelIndex].HighPercent;
      _lSlider.CurrentValue = _vm.Channels[_channelIndex].LowPercent;
      _stSlider.CurrentValue = _vm.Channels[_channelIndex].SubtrimValue;
      _revSwitch.Checked = _vm.Channels[_channelIndex].ReverseChannel;

      if(_rangeLabels != null)
      {
        _monitor.RangeLabels = new char[] { _rangeLabels[0][0], _rangeLabels[1][0], _rangeLabels[2][0] };
        _lSlider.Label = _rangeLabels[0];
        _stSlider.Label = _rangeLabels[1];
        _hSlider.Label = _rangeLabels[2];
      }
      // Applied after the plain labels so that a reversed channel ends up with its low and high
      // labels swapped.
      _monitor.ReverseLabels = _vm.Channels[_channelIndex].ReverseChannel;
      _lSlider.Label = _vm.Channels[_channelIndex].ReverseChannel ? _rangeLabels[2] : _rangeLabels[0];
      _hSlider.Label = _vm.Channels[_channelIndex].ReverseChannel ? _rangeLabels[0] : _rangeLabels[2];
      _stSlider.LeftLabel = _lSlider.Label;
      _stSlider.RightLabel = _hSlider.Label;

      // The remove before the add keeps one subscription across repeated tab switches.
      _vm.PropertyChanged -= ViewModel_PropertyChanged;
      _vm.PropertyChanged += ViewModel_PropertyChanged;
    }
    #endregion
  }
}
