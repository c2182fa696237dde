/*
 * Binds one mix's settings in ViewModel.Mix to an Android edit screen. Each control is first
 * filled from the model, then gets a handler that writes user changes back, and a PropertyChanged
 * subscription keeps the trimmer-behaviour options in step with the chosen input button. Spinners
 * map list positions to channel numbers through the shared _channels list, so that list must be
 * built before any spinner is filled. Hiding the input or activation sections also releases the
 * related trimmer through TrimmerManager, and the delete button removes the mix after a yes/no
 * dialog.
 */
using System.ComponentModel;
using Android.Content;
using Android.OS;
using Android.Text;
using RadioGroup = Android.Widget.RadioGroup;
using Android.Util;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Extensions;
using PritaRen.Core.Services;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments;

[Android.Runtime.Register("pritaren.ui.fragments.SetupEditMixFragment")]
public class SetupEditMixFragment : PritaRenFragmentBase<SetupEditMixViewModel>
{
    private LinearLayout _inputGroup;
    private LinearLayout _groupGroup;
    private LinearLayout _mixActBtnGroup;
    private LinearLayout _mixActDmGroup;
    private RadioButton _sourceTypeRadio;
    private RadioButton _actTypeAlwaysRadio;
    private RadioButton _actTypeButtonRadio;
    private RadioButton _actTypeDmRadio;
    private RadioButton _radio2pos;
    private RadioButton _radio3pos;
    private RadioButton _radioLinear;
    private RadioButton _radioMomentary;
    private RadioButton _radioToggle;
    private Spinner _srcGroupSpinner;
    private Spinner _targetGroupSpinner;
    private RadioGroup _radioGroup;
    private Slider _trimSteps;
    private Button _deleteBtn;
    private TextView _mixNameText;
    private EditTextExt _mixNameText2;
    private Switch _mixEnabledSwitch;
    private RadioGroup _sourceTypeGroup;
    private TrimmerButton _inputOtfButton;
    private Switch _mixTrimIncludeSwitch;
    private Slider _mixRightSlider;
    private Slider _mixLeftSlider;
    private RadioGroup _activationTypeGroup;
    private TrimmerButton _activationOtfButton;
    private RadioGroup _isButtonMomentaryGroup;
    private Core.Services.TrimmerManager _trimmerMgr;

    /// <summary>
    /// Re-entry guard for UpdateViewVisibility: changing a radio there writes TrimmerType, which
    /// raises PropertyChanged and would call UpdateViewVisibility again while it is still running.
    /// </summary>
    bool _ignoreUpdates;

    /// <summary>
    /// Spinner entries in display order; each entry's list index is its spinner position, and
    /// ChannelNumber is the value stored in the model.
    /// </summary>
    protected List<ChannelDesc> _channels;
    
    public SetupEditMixFragment(string jsonParams) : base(jsonParams) { }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
        Bundle savedInstanceState)
    {
        // The steps run in a fixed order. Views are found before use, and controls are filled from
        // the model before any handler is attached. If ApplySettings ran after WireEvents, setting
        // the source radio would run UpdateGroupVisibility(true) and release a trimmer. If it ran
        // after RegisterEventHandlers, the initial values would be written back into the model.
        base.OnCreateView(inflater, container, savedInstanceState);
        MainView = inflater.Inflate(Resource.Layout.SetupEditMix, null);

        _trimmerMgr = Core.Globals.IoC.Resolve<Core.Services.TrimmerManager>();

        FindViews();
        ApplySettings();
        WireEvents();
        
        // _channels must exist before PopulateElements, because ChtoI, ItoCh and GetGroupNames all
        // read it.
        BuildChannelsList();
        RegisterEventHandlers();
        PopulateElements();
        
        // Sets section visibility from the radios already applied; passing false here keeps the
        // input trimmer assigned when the screen opens.
        InitializeDefaults();

        UpdateViewVisibility(ViewModel.Mix.InputOtfButton,
            ViewModel.Mix.TrimmerType);

        // Subscribed last so setup changes don't trigger visibility updates; OnDestroyView removes
        // it so the model doesn't keep calling into a destroyed view.
        ViewModel.Mix.PropertyChanged += HandleMixSettingsChanged;
        return MainView;
    }


    public override void OnDestroyView()
    {
        base.OnDestroyView();
        ViewModel.Mix.PropertyChanged -= HandleMixSettingsChanged;
    }

    private void InitializeDefaults()
    {
        UpdateGroupVisibility(false);
        UpdateButtonActivationGroupVisibility();
    }

    /// <summary>
    /// The null-forgiving operator assumes each id exists in the SetupEditMix layout; a missing id
    /// would surface later as a null dereference.
    /// </summary>
    private void FindViews()
    {
        _mixNameText = MainView.FindViewById<TextView>(Resource.Id.MixNameText)!;
        _mixNameText2 = MainView.FindViewById<EditTextExt>(Resource.Id.MixNameText2)!;
        _mixEnabledSwitch = MainView.FindViewById<Switch>(Resource.Id.MixEnableldSwitch)!;
        _sourceTypeGroup = MainView.FindViewById<RadioGroup>(Resource.Id.SourceTypeGroup)!;
        _inputOtfButton = MainView.FindViewById<TrimmerButton>(Resource.Id.MixInputOtfButton)!;
        _radioGroup = MainView.FindViewById<RadioGroup>(Resource.Id.SetupEditMixButtonType)!;
        _trimSteps = MainView.FindViewById<Slider>(Resource.Id.SetupEditMixButtonTrimSteps)!;
        _mixTrimIncludeSwitch = MainView.FindViewById<Switch>(Resource.Id.MixTrimIncludeSwitch)!;
        _mixRightSlider = MainView.FindViewById<Slider>(Resource.Id.MixMixRightSlider)!;
        _mixLeftSlider = MainView.FindViewById<Slider>(Resource.Id.MixMixLeftSlider)!;
        _activationTypeGroup = MainView.FindViewById<RadioGroup>(Resource.Id.MixActivationTypeGroup)!;
        _activationOtfButton = MainView.FindViewById<TrimmerButton>(Resource.Id.MixActivationOtfButton)!;
        _isButtonMomentaryGroup = MainView.FindViewById<RadioGroup>(Resource.Id.MixIsButtonMomentaryGroup)!;
        _sourceTypeRadio = MainView.FindViewById<RadioButton>(Resource.Id.MixSourceType)!;
        _actTypeAlwaysRadio = MainView.FindViewById<RadioButton>(Resource.Id.MixActTypeAlways)!;
        _actTypeButtonRadio = MainView.FindViewById<RadioButton>(Resource.Id.MixActTypeButton)!;
        _actTypeDmRadio = MainView.FindViewById<RadioButton>(Resource.Id.MixActTypeDriveMode)!;
        _inputGroup = MainView.FindViewById<LinearLayout>(Resource.Id.MixSourceInputGrouping)!;
        _groupGroup = MainView.FindViewById<LinearLayout>(Resource.Id.MixSourceGroupGrouping)!;
        _mixActBtnGroup = MainView.FindViewById<LinearLayout>(Resource.Id.MixActButton)!;
        _mixActDmGroup = MainView.FindViewById<LinearLayout>(Resource.Id.MixActDriveMode)!;
        _srcGroupSpinner = MainView.FindViewById<Spinner>(Resource.Id.MixSourceGroup)!;
        _targetGroupSpinner = MainView.FindViewById<Spinner>(Resource.Id.MixTargetGroup)!;
        _deleteBtn = MainView.FindViewById<Button>(Resource.Id.DeleteMix)!;
        _radio2pos = MainView.FindViewById<RadioButton>(Resource.Id.SetupEditMixButtonType2Pos)!;
        _radio3pos = MainView.FindViewById<RadioButton>(Resource.Id.SetupEditMixButtonType3Pos)!;
        _radioLinear = MainView.FindViewById<RadioButton>(Resource.Id.SetupEditMixButtonTypeLinear)!;
        _radioToggle = MainView.FindViewById<RadioButton>(Resource.Id.SetupEditMixButtonTypeToggle)!;
        _radioMomentary = MainView.FindViewById<RadioButton>(Resource.Id.SetupEditMixButtonTypeMomentary)!;
    }

    protected class ChannelDesc
    {
        public string Name { get; set; }
        public int ChannelNumber { get; set; }
    }

    private void ApplySettings()
    {
        _mixNameText.Text = ViewModel.Mix.Name;
        _mixNameText2.Text = ViewModel.Mix.Name;

        _mixEnabledSwitch.Checked = ViewModel.Mix.Enabled;
        // Enum values are used directly as child indexes, so the radio buttons in each group must
        // be laid out in the same order as the enum members.
        _sourceTypeGroup.SetGroupSelectedIndex((int) ViewModel.Mix.SourceType);

        _inputOtfButton.SelectedTrimmer = ViewModel.Mix.InputOtfButton;

        _radioGroup.SetGroupSelectedIndex((int) ViewModel.Mix.TrimmerType);
        _trimSteps.CurrentValue = ViewModel.Mix.TrimSteps;

        _mixTrimIncludeSwitch.Checked = ViewModel.Mix.TrimInclude;
        _mixRightSlider.CurrentValue = ViewModel.Mix.MixRight;
        _mixLeftSlider.CurrentValue = ViewModel.Mix.MixLeft;

        _activationTypeGroup.SetGroupSelectedIndex((int) ViewModel.Mix.ActivationType);

        _activationOtfButton.SelectedTrimmer = ViewModel.Mix.ActivationOtfButton;

        // Any value other than false selects index 1; the handler below maps only index 1 back to
        // true.
        _isButtonMomentaryGroup.SetGroupSelectedIndex(ViewModel.Mix.IsButtonMomentary != false ? 1 : 0);
    }


    private void RegisterEventHandlers()
    {
        // Mirrors the editable name into the read-only label after storing it, so both always show
        // the model's value.
        _mixNameText2.TextChanged += (object? sender, TextChangedEventArgs args) =>
        {
            ViewModel.Mix.Name = _mixNameText2.Text;
            _mixNameText.Text = ViewModel.Mix.Name;
        };

        _mixEnabledSwitch.Click += (s, a) =>
        {
            ViewModel.Mix.Enabled = _mixEnabledSwitch.Checked;
        };

        _sourceTypeGroup.CheckedChange += (object? sender, RadioGroup.CheckedChangeEventArgs args) =>
        {
            ViewModel.Mix.SourceType =
                (MixSourceType) _sourceTypeGroup.GetGroupSelectedIndex();
        };

        _inputOtfButton.SelectedTrimmerChanged += (object? sender, EventArgs args) =>
        {
            ViewModel.Mix.InputOtfButton = _inputOtfButton.SelectedTrimmer;
        };

        _radioGroup.CheckedChange += (object? sender, RadioGroup.CheckedChangeEventArgs args) =>
        {
            ViewModel.Mix.TrimmerType = (TrimmerBehavior) _radioGroup.GetGroupSelectedIndex();
        };

        _trimSteps.CurrentValueChanged += (s, a) =>
        {
            // The slider value is cast to int, which drops any fractional part (e.g. 3.7 is stored
            // as 3).
            ViewModel.Mix.TrimSteps = (int) _trimSteps.CurrentValue;
        };

        _mixTrimIncludeSwitch.Click += (s, a) =>
        {
            ViewModel.Mix.TrimInclude = _mixTrimIncludeSwitch.Checked;
        };
        _mixRightSlider.CurrentValueChanged += (s, a) =>
        {
            ViewModel.Mix.MixRight = (int) _mixRightSlider.CurrentValue;
        };
        _mixLeftSlider.CurrentValueChanged += (s, a) =>
        {
            ViewModel.Mix.MixLeft = (int) _mixLeftSlider.CurrentValue;
        };

        _activationTypeGroup.CheckedChange += (object? sender, RadioGroup.CheckedChangeEventArgs args) =>
        {
            ViewModel.Mix.ActivationType =
                (MixActivationType) _activationTypeGroup.GetGroupSelectedIndex();
        };
        _activationOtfButton.SelectedTrimmerChanged += (object? sender, EventArgs args) =>
        {
            ViewModel.Mix.ActivationOtfButton = _activationOtfButton.SelectedTrimmer;
        };
        _isButtonMomentaryGroup.CheckedChange += (object? sender, RadioGroup.CheckedChangeEventArgs args) =>
        {
            ViewModel.Mix.IsButtonMomentary = _isButtonMomentaryGroup.GetGroupSelectedIndex() == 1;
        };
    }

    /// <summary>
    /// Filters by substring, so any property name containing either word triggers a refresh. The
    /// current model values are read rather than the event data.
    /// </summary>
    private void HandleMixSettingsChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (!e.PropertyName.Contains("InputOtfButton") && 
            !e.PropertyName.Contains("TrimmerType"))
            return;

        UpdateViewVisibility(ViewModel.Mix.InputOtfButton, 
            ViewModel.Mix.TrimmerType);
    }

    private void UpdateViewVisibility(Trimmer trimmer, TrimmerBehavior behavior)
    {
        if (_ignoreUpdates)
            return;
        _ignoreUpdates = true;

        // Trimmer is checked before button; a value that is neither hides the whole behaviour
        // radio group and leaves its selection unchanged.
        if (TrimmerHelper.IsTrimmer(trimmer))
        {
            _radioGroup.Visibility = ViewStates.Visible;
            TurnOnTrimmerSettings(behavior);
        }
        else if (TrimmerHelper.IsButton(trimmer))
        {
            _radioGroup.Visibility = ViewStates.Visible;
            TurnOnButtonSettings();
        }
        else
        {
            _radioGroup.Visibility = ViewStates.Gone;
        }
        // Cleared only after the radio changes, so nested calls made during those changes return
        // at the guard.
        _ignoreUpdates = false;
    }

    /// <summary>
    /// Button inputs only allow toggle or momentary. If a trimmer-only option was selected, toggle
    /// is checked instead. This writes TrimmerType through the radio group handler.
    /// </summary>
    private void TurnOnButtonSettings()
    {
        _trimSteps.Visibility = ViewStates.Gone;

        _radio2pos.Visibility = _radio3pos.Visibility = _radioLinear.Visibility = ViewStates.Gone;
        _radioToggle.Visibility = _radioMomentary.Visibility = ViewStates.Visible;

        if (_radio2pos.Checked || _radio3pos.Checked || _radioLinear.Checked)
            _radioToggle.Checked = true;
    }

    /// <summary>
    /// Trim steps apply only to Linear. behavior is the value from before any switch below, so when
    /// moving from a button (Toggle or Momentary) the steps stay hidden, and 2pos is selected,
    /// which also hides them.
    /// </summary>
    private void TurnOnTrimmerSettings(TrimmerBehavior behavior)
    {
        if(behavior == TrimmerBehavior.Linear)
            _trimSteps.Visibility = ViewStates.Visible;
        else
            _trimSteps.Visibility = ViewStates.Gone;

        _radio2pos.Visibility = _radio3pos.Visibility = _radioLinear.Visibility = ViewStates.Visible;
        _radioToggle.Visibility = _radioMomentary.Visibility = ViewStates.Gone;

        if (_radioToggle.Checked || _radioMomentary.Checked)
            _radio2pos.Checked = true;
    }




    /// <summary>
    /// Android raises CheckedChange on both the radio being checked and the one being unchecked, so
    /// these handlers recompute from the current state instead of using the event arguments, and
    /// may run twice per change.
    /// </summary>
    private void WireEvents()
    {
        _sourceTypeRadio.CheckedChange += (s, e) => { UpdateGroupVisibility(true); };

        _actTypeAlwaysRadio.CheckedChange += (s, e) => { UpdateButtonActivationGroupVisibility(); };

        _actTypeButtonRadio.CheckedChange += (s, e) => { UpdateButtonActivationGroupVisibility(); };

        _actTypeDmRadio.CheckedChange += (s, e) => { UpdateButtonActivationGroupVisibility(); };

        _deleteBtn.Click += (s, e) =>
        {
            var dtfrag = new DialogYesNoFragment()
            {
                Message = Resource.String.MixDelete,
                YesButtonText = Resource.String.DialogYesButton,
                NoButtonText = Resource.String.DialogNoButton
            };
            // The decor view visibility is reset on every dismissal, whether the answer is yes or
            // no. After a yes, the mix is deleted before GoBack leaves the screen.
            dtfrag.Dismissed += (DialogResultEventArgs x) =>
            {
                if (x.Result == DialogButtonResult.Yes)
                {
                    ViewModel.DeleteMix();
                    GoBack();
                }

                UIVisibilityChangeHelper.SetDecorViewVisibility(Activity, false);
            };
            dtfrag.Show(FragmentManager, "SettingsDialog");
        };
    }

    /// <summary>
    /// Drive mode is tested first, then button; with neither checked, both sub-sections are hidden.
    /// </summary>
    private void UpdateButtonActivationGroupVisibility()
    {
        if (_actTypeDmRadio.Checked)
        {
            _mixActBtnGroup.Visibility = ViewStates.Gone;
            _mixActDmGroup.Visibility = ViewStates.Visible;
        }
        else if (_actTypeButtonRadio.Checked)
        {
            _mixActBtnGroup.Visibility = ViewStates.Visible;
            _mixActDmGroup.Visibility = ViewStates.Gone;
        }
        else
        {
            _mixActBtnGroup.Visibility = _mixActDmGroup.Visibility = ViewStates.Gone;
        }

        // Any activation type other than button releases the activation trimmer, including during
        // InitializeDefaults when the screen opens.
        if (!_actTypeButtonRadio.Checked)
        {
            _trimmerMgr.UnassignTrimmer(ViewModel.Mix.ActivationOtfButton, TrimmerUse.MixActivation);
        }
        
    }
    

    /// <summary>
    /// isOnClick separates user changes from initial setup: only a user switch to group source
    /// releases the input trimmer.
    /// </summary>
    private void UpdateGroupVisibility(bool isOnClick)
    {
        _inputGroup.Visibility = _sourceTypeRadio.Checked ? ViewStates.Gone : ViewStates.Visible;
        _groupGroup.Visibility = _sourceTypeRadio.Checked ? ViewStates.Visible : ViewStates.Gone;

        if (_inputGroup.Visibility == ViewStates.Gone && isOnClick)
            _trimmerMgr.UnassignTrimmer(ViewModel.Mix.InputOtfButton, TrimmerUse.MixSource);
        
    }

    private Switch CreateSwitch()
    {
        var s = new Switch(MainView.Context);
        // The height is a raw 40 in layout-parameter units (pixels) and the margins are also raw
        // values, so they don't scale with screen density.
        var piL = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, 40);
        piL.SetMargins(20, 0, 20, 0);
        s.LayoutParameters = piL;
        s.SetSwitchTextAppearance(MainView.Context, Resource.Style.PritaRen_SwitchTextAppearance);
        s.SetThumbResource(Resource.Drawable.WidgetSwitchThumbOff);
        s.SetTrackResource(Resource.Drawable.WidgetSwitchTrackSelector);
        s.TextOn = MainView.Context.GetString(Resource.String.OnLabel);
        s.TextOff = MainView.Context.GetString(Resource.String.OffLabel);
        return s;
    }

    private TextView CreateTextView(string name, bool isFirst = false)
    {
        var t = new TextView(MainView.Context, null, Resource.Style.PritaRen_Widgets_TextView_FieldLabel,
            Resource.Style.PritaRen_Widgets_TextView_FieldLabel);
        var tL = new LinearLayout.LayoutParams(
            LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
        // The first label gets no top gap; every later label gets 10. PopulateDriveModes never
        // passes isFirst, so each of its labels gets the gap.
        tL.SetMargins(52, isFirst ? 0 : 10, 20, 0);
        t.LayoutParameters = tL;
        t.SetText(name, TextView.BufferType.Normal);
        return t;
    }


    /// <summary>
    /// Steering (0) and throttle/brake (1) are always present. The model's features follow,
    /// starting at 2, up to the smaller of MonitorCount and the feature count. Example:
    /// MonitorCount 5 and 4 features add channels 2 and 3. A minimum of 2 or less adds nothing
    /// more. Because entries are added in order, each index equals its channel number.
    /// </summary>
    private void BuildChannelsList()
    {
        var strService = Core.Globals.IoC.Resolve<ModelFeatureStringService>();
        _channels = new List<ChannelDesc>();
        _channels.Add(new ChannelDesc() {Name = MainView.Context.GetString(Resource.String.Steering), ChannelNumber = 0});
        _channels.Add(new ChannelDesc()
        {
            Name = strService.FormatBrakeString(Resource.String.ThrottleBrake),
            ChannelNumber = 1
        });

        var fEnum = new FeatureEnumerator(Resources, ViewModel.CurrentModel, false);
        for (var i = 2; i < Math.Min(ViewModel.CurrentModel.MonitorCount, fEnum.Count); i++)
        {
            _channels.Add(new ChannelDesc() { Name = fEnum.GetDescription(i), ChannelNumber = i });
        }
    }
    
    /// <summary>
    /// Any position outside the list, such as a spinner's -1 for no selection, falls back to
    /// channel 0.
    /// </summary>
    private int ItoCh(int idx)
    {
        var chNo = 0;
        if (idx >= 0 && idx < _channels.Count)
            chNo = _channels[idx].ChannelNumber;
        return chNo;
    }

    /// <summary>
    /// Returns the first index whose channel matches. An unknown channel number maps to index 0, so
    /// the spinner shows the first entry without changing the model until the user selects.
    /// </summary>
    private int ChtoI(int chNum)
    {
        var idx = 0;
        for (var i = 0; i < _channels.Count; i++)
        {
            var desc = _channels[i];
            if (chNum == desc.ChannelNumber)
            {
                idx = i;
                break;
            }
        }

        return idx;
    }


    /// <summary>
    /// Names stay in _channels order, so spinner positions line up with ItoCh indexes.
    /// </summary>
    private List<string> GetGroupNames()
    {
        var groups = new List<string>();
        for (var i = 0; i < _channels.Count; i++)
        {
            groups.Add(_channels[i].Name);
        }

        return groups;
    }

    /// <summary>
    /// Both spinners share the same name list and get their own adapters. Each handler reads the
    /// spinner's current position rather than the event argument.
    /// </summary>
    private void PopulateElements()
    {
        var groups = GetGroupNames();
        PopulateGroupSpinner(groups, ChtoI(ViewModel.Mix.SourceChannelGroup), _srcGroupSpinner,
            (object? s, AdapterView.ItemSelectedEventArgs e) =>
            {
                ViewModel.Mix.SourceChannelGroup = ItoCh(_srcGroupSpinner.SelectedItemPosition);
            });

        PopulateGroupSpinner(groups, ChtoI(ViewModel.Mix.TargetChannelGroup), _targetGroupSpinner,
            (object? s, AdapterView.ItemSelectedEventArgs e) =>
            {
                ViewModel.Mix.TargetChannelGroup = ItoCh(_targetGroupSpinner.SelectedItemPosition);
            });

        PopulateDriveModes();
    }

    private void PopulateDriveModes()
    {
        for (var i = 0; i < ViewModel.DriveModeCount; i++)
        {
            var n = ViewModel.GetDriveModeName(i);
            var id = ViewModel.GetDriveModeId(i);
            var t = CreateTextView(n);
            _mixActDmGroup.AddView(t);
            var sw = CreateSwitch();
            // The handler is attached before the initial Checked value is set, so a mode that
            // starts enabled fires it once and writes the same value back. id is declared inside
            // the loop body, so each switch captures its own drive mode.
            sw.CheckedChange += (object? s, CompoundButton.CheckedChangeEventArgs e) =>
            {
                ViewModel.SetDriveModeEnabled(id, sw.Checked);
            };
            sw.Checked = ViewModel.GetDriveModeEnabled(id);
            _mixActDmGroup.AddView(sw);
        }
    }

    private void PopulateGroupSpinner(List<string> groups, int selectedItem, Spinner spinner,
        EventHandler<AdapterView.ItemSelectedEventArgs> onItemSelect)
    {
        // A copy of the names is passed as an array, so later changes to the groups list don't
        // reach this adapter.
        var sAdapter = new ArrayAdapter<string>(MainView.Context, Resource.Layout.WidgetSpinnerItem, groups.ToArray());
        sAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);
        spinner.Adapter = sAdapter;
        spinner.SetSelection(selectedItem);
        // The selection handler is added after the adapter and initial selection are set.
        spinner.ItemSelected += onItemSelect;
    }


}
