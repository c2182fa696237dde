/*
 * Shows the throttle and brake settings held in ViewModel.Values as sliders, switches, a spinner,
 * a radio group and trimmer buttons, and keeps the controls and the model in step in both
 * directions. OnCreateView inflates the layout, builds the curve helper, looks up the controls,
 * copies model values into them and only then attaches handlers that write user changes back.
 * Drive-mode activation and monitor trim changes come in as events, and the controls are refreshed
 * on the UI thread. OnDestroyView turns off the input-value flag and removes both event
 * subscriptions so the fragment is not kept alive or updated after its view is gone.
 */
using AndroidX.Fragment.App;
using PritaRen.Core;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using Slider = PritaRen.UI.Views.Slider;

namespace PritaRen.UI.Fragments;

/// <summary>
/// The Register attribute fixes the Java class name Android uses for this fragment, so the name
/// must stay in step with any layout or code that refers to it by that name.
/// </summary>
[Register("pritaren.ui.fragments.SetupThrottleBrakeFragment")]
public class SetupThrottleBrakeFragment : PritaRenFragmentBase<SetupThrottleBrakeViewModel>
{
    /// <summary>
    /// Owns the channel group curve views; UpdateCurrentValues asks it to refresh its monitor
    /// readings.
    /// </summary>
    ChannelGroupViewHelper _helper;
    RadioGroup _trimModeGroup;
    Slider _AbsDelayTenthsOfSecondSlider;
    Slider _AbsEngagementPointSlider;
    Slider _AbsPulsePerSecondSlider;
    Slider _AbsPulseWidthSlider;
    Slider _BrakeRateSlider;
    Slider _IdleUpPositionSlider;
    Slider _ServoSpeedSlider;
    Slider _TCCutoffPointSlider;
    Slider _TCRampRateSlider;
    Slider _ThrottleRateSlider;
    Slider _TrimStepsSlider;
    Spinner _curveTypeSpinner;
    Switch _AbsEnabledSwitch;
    Switch _TCEnabledSwitch;
    TrimmerButton _BrakeRateOtfButton;
    TrimmerButton _IdleUpOtfButton;
    TrimmerButton _SpeedOtfButton;
    TrimmerButton _TCOtfButton;
    TrimmerButton _ThrottleRateOtfButton;
    TrimmerButton _TrimOtfButton;
    /// <summary>
    /// Kept so OnDestroyView can unsubscribe from the same instances it subscribed to; both stay
    /// null until the wire-up methods run.
    /// </summary>
    MonitorStatus? _monitor;
    DriveModeManager? _dmManager;

    public SetupThrottleBrakeFragment(string jsonParams) : base(jsonParams)
    {
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        base.OnCreateView(inflater, container, savedInstanceState);

        // Inflated with no parent, so the layout is not attached here; the returned MainView is
        // what the fragment shows.
        MainView = inflater.Inflate(Resource.Layout.SetupThrottleBrake, null);

        // Use the brake string for the first range label of the helper views only (not slider titles)
        var rangeLabels = Resources.GetStringArray(Resource.Array.ThrottleBrakeRangeLabels);
        // Only index 0 is replaced; the remaining labels come from the resource array unchanged.
        rangeLabels[0] = IoC.Resolve<ModelFeatureStringService>().BrakeString;
        // Built before FindViews because the helper works from MainView directly rather than from
        // the fields below.
        _helper = new ChannelGroupCurveViewHelper(ViewModel, this, MainView, rangeLabels);

        // FindViews must run before ApplySettings and RegisterEventHandlers, which dereference
        // every control field; handlers are attached after ApplySettings so the initial values are
        // not written straight back into the model.
        FindViews(MainView);
        ApplySettings();
        RegisterEventHandlers();
        WireUpDriveModeChanged();
        WireUpMonitorTrimChanged();

        // Register to receive monitor INPUT values
        ViewModel.MonitorStatus.InputValuesNeeded = true;

        // Runs last so the brake wording replaces the layout's default heading and slider label
        // texts.
        FormatStrings(MainView);

        return MainView;
    }
    void FindViews(View view)
    {
        // Get references to all Controls
        _trimModeGroup = view.FindViewById<RadioGroup>(Resource.Id.TrimModeGroup);
        _AbsDelayTenthsOfSecondSlider = view.FindViewById<Slider>(Resource.Id.AbsDelayTenthsOfSecondSlider);
        _AbsEngagementPointSlider = view.FindViewById<Slider>(Resource.Id.AbsEngagementPointSlider);
        _AbsPulsePerSecondSlider = view.FindViewById<Slider>(Resource.Id.AbsPulsePerSecondSlider);
        _AbsPulseWidthSlider = view.FindViewById<Slider>(Resource.Id.AbsPulseWidthSlider);
        _BrakeRateSlider = view.FindViewById<Slider>(Resource.Id.SetupThrottleBrakeBrakeRateSlider);
        _IdleUpPositionSlider = view.FindViewById<Slider>(Resource.Id.IdleUpPositionSlider);
        _ServoSpeedSlider = view.FindViewById<Slider>(Resource.Id.ServoSpeedSlider);
        _TCCutoffPointSlider = view.FindViewById<Slider>(Resource.Id.TCCutoffPointSlider);
        _TCRampRateSlider = view.FindViewById<Slider>(Resource.Id.TCRampRateSlider);
        _ThrottleRateSlider = view.FindViewById<Slider>(Resource.Id.ThrottleRateSlider);
        _TrimStepsSlider = view.FindViewById<Slider>(Resource.Id.TrimStepsSlider);
        _curveTypeSpinner = view.FindViewById<Spinner>(Resource.Id.CurveTypeSpinner);
        _AbsEnabledSwitch = view.FindViewById<Switch>(Resource.Id.AbsEnabledSwitch);
        _TCEnabledSwitch = view.FindViewById<Switch>(Resource.Id.TCEnabledSwitch);
        _BrakeRateOtfButton = view.FindViewById<TrimmerButton>(Resource.Id.BrakeRateOtfButton);
        _IdleUpOtfButton = view.FindViewById<TrimmerButton>(Resource.Id.IdleUpOtfButton);
        _SpeedOtfButton = view.FindViewById<TrimmerButton>(Resource.Id.SpeedOtfButton);
        _TCOtfButton = view.FindViewById<TrimmerButton>(Resource.Id.TCOtfButton);
        _ThrottleRateOtfButton = view.FindViewById<TrimmerButton>(Resource.Id.ThrottleRateOtfButton);
        _TrimOtfButton = view.FindViewById<TrimmerButton>(Resource.Id.TrimOtfButton);
    }
    /// <summary>
    /// A lighter refresh than ApplySettings: it moves only the sliders and the helper's monitor
    /// values, leaving switches, spinner, radio group and trimmer buttons untouched. It is the
    /// refresh used after a monitor trim change.
    /// </summary>
    void UpdateCurrentValues()
    {
        _AbsDelayTenthsOfSecondSlider.CurrentValue = ViewModel.Values.AbsDelayTenthsOfSecond;
        _AbsEngagementPointSlider.CurrentValue = ViewModel.Values.AbsEngagementPoint;
        _AbsPulsePerSecondSlider.CurrentValue = ViewModel.Values.AbsPulsePerSecond;
        _AbsPulseWidthSlider.CurrentValue = ViewModel.Values.AbsPulseWidth;
        _BrakeRateSlider.CurrentValue = ViewModel.Values.BrakeRate;
        _IdleUpPositionSlider.CurrentValue = ViewModel.Values.IdleUpPosition;
        _ServoSpeedSlider.CurrentValue = ViewModel.Values.ServoSpeed;
        _TCCutoffPointSlider.CurrentValue = ViewModel.Values.TCCutoffPoint;
        _TCRampRateSlider.CurrentValue = ViewModel.Values.TCRampRate;
        _ThrottleRateSlider.CurrentValue = ViewModel.Values.ThrottleRate;
        _TrimStepsSlider.CurrentValue = ViewModel.Values.TrimSteps;
        _helper.UpdateMonitorValues();
    }
    /// <summary>
    /// Radio group and spinner positions are taken from the enum values cast to int, so the order
    /// of the items in the layout must match the enum order.
    /// </summary>
    void ApplySettings()
    {
        Utils.SetGroupSelectedIndex(_trimModeGroup, (int)ViewModel.Values.TrimMode);
        UpdateCurrentValues();
        _curveTypeSpinner.SetSelection((int)ViewModel.Values.CurveType);
        _AbsEnabledSwitch.Checked = ViewModel.Values.AbsEnabled;
        _TCEnabledSwitch.Checked = ViewModel.Values.TCEnabled;
        _BrakeRateOtfButton.SelectedTrimmer = ViewModel.Values.BrakeRateOtfButton;
        _IdleUpOtfButton.SelectedTrimmer = ViewModel.Values.IdleUpOtfButton;
        _SpeedOtfButton.SelectedTrimmer = ViewModel.Values.SpeedOtfButton;
        _TCOtfButton.SelectedTrimmer = ViewModel.Values.TCOtfButton;
        _ThrottleRateOtfButton.SelectedTrimmer = ViewModel.Values.ThrottleRateOtfButton;
        _TrimOtfButton.SelectedTrimmer = ViewModel.Values.TrimOtfButton;
    }
    /// <summary>
    /// Each handler copies one control's value into the matching model property as soon as it
    /// changes. Slider values pass through an (int) cast, which truncates toward zero, so a
    /// fractional value such as 12.7 is stored as 12.
    /// </summary>
    void RegisterEventHandlers()
    {
        _trimModeGroup.CheckedChange += (sender, args) => ViewModel.Values.TrimMode = (TrimTypes)Utils.GetGroupSelectedIndex(_trimModeGroup);
        _AbsDelayTenthsOfSecondSlider.CurrentValueChanged += (s, a) => ViewModel.Values.AbsDelayTenthsOfSecond = (int)_AbsDelayTenthsOfSecondSlider.CurrentValue;
        _AbsEngagementPointSlider.CurrentValueChanged += (s, a) => ViewModel.Values.AbsEngagementPoint = (int)_AbsEngagementPointSlider.CurrentValue;
        _AbsPulsePerSecondSlider.CurrentValueChanged += (s, a) => ViewModel.Values.AbsPulsePerSecond = (int)_AbsPulsePerSecondSlider.CurrentValue;
        _AbsPulseWidthSlider.CurrentValueChanged += (s, a) => ViewModel.Values.AbsPulseWidth = (int)_AbsPulseWidthSlider.CurrentValue;
        _BrakeRateSlider.CurrentValueChanged += (s, a) => ViewModel.Values.BrakeRate = (int)_BrakeRateSlider.CurrentValue;
        _IdleUpPositionSlider.CurrentValueChanged += (s, a) => ViewModel.Values.IdleUpPosition = (int)_IdleUpPositionSlider.CurrentValue;
        _ServoSpeedSlider.CurrentValueChanged += (s, a) => ViewModel.Values.ServoSpeed = (int)_ServoSpeedSlider.CurrentValue;
        _TCCutoffPointSlider.CurrentValueChanged += (s, a) => ViewModel.Values.TCCutoffPoint = (int)_TCCutoffPointSlider.CurrentValue;
        _TCRampRateSlider.CurrentValueChanged += (s, a) => ViewModel.Values.TCRampRate = (int)_TCRampRateSlider.CurrentValue;
        _ThrottleRateSlider.CurrentValueChanged += (s, a) => ViewModel.Values.ThrottleRate = (int)_ThrottleRateSlider.CurrentValue;
        _TrimStepsSlider.CurrentValueChanged += (s, a) => ViewModel.Values.TrimSteps = (int)_TrimStepsSlider.CurrentValue;
        // The spinner position is narrowed to byte before becoming an ECurveType, mirroring the
        // int cast used when ApplySettings selects the item.
        _curveTypeSpinner.ItemSelected += (s, a) => ViewModel.Values.CurveType = (ECurveType)(byte)_curveTypeSpinner.SelectedItemPosition;
        _AbsEnabledSwitch.CheckedChange += (s, a) => ViewModel.Values.AbsEnabled = _AbsEnabledSwitch.Checked;
        _TCEnabledSwitch.CheckedChange += (s, a) => ViewModel.Values.TCEnabled = _TCEnabledSwitch.Checked;
        _BrakeRateOtfButton.SelectedTrimmerChanged += (sender, args) => ViewModel.Values.BrakeRateOtfButton = _BrakeRateOtfButton.SelectedTrimmer;
        _IdleUpOtfButton.SelectedTrimmerChanged += (sender, args) => ViewModel.Values.IdleUpOtfButton = _IdleUpOtfButton.SelectedTrimmer;
        _SpeedOtfButton.SelectedTrimmerChanged += (sender, args) => ViewModel.Values.SpeedOtfButton = _SpeedOtfButton.SelectedTrimmer;
        _TCOtfButton.SelectedTrimmerChanged += (sender, args) => ViewModel.Values.TCOtfButton = _TCOtfButton.SelectedTrimmer;
        _ThrottleRateOtfButton.SelectedTrimmerChanged += (sender, args) => ViewModel.Values.ThrottleRateOtfButton = _ThrottleRateOtfButton.SelectedTrimmer;
        _TrimOtfButton.SelectedTrimmerChanged += (sender, args) => ViewModel.Values.TrimOtfButton = _TrimOtfButton.SelectedTrimmer;
    }
    /// <summary>
    /// Looks the views up by id instead of using the fields, so it only needs the inflated view.
    /// The brake rate slider's label is set here as well as the headings.
    /// </summary>
    static void FormatStrings(View view)
    {
        var modelStringSvc = IoC.Resolve<ModelFeatureStringService>();

        view.FindViewById<TextView>(Resource.Id.SetupThrottleBrakeHeading).Text = modelStringSvc.FormatBrakeString(Resource.String.ThrottleBrake);
        view.FindViewById<Heading>(Resource.Id.SetupThrottleBrakeBrakeRateHeading).Title = modelStringSvc.FormatBrakeString(Resource.String.BrakeRate);
        view.FindViewById<Slider>(Resource.Id.SetupThrottleBrakeBrakeRateSlider).Label = modelStringSvc.FormatBrakeString(Resource.String.BrakeRate);
    }
    void WireUpMonitorTrimChanged()
    {
        // Removing the handler before adding it keeps a second call on the same MonitorStatus
        // instance from subscribing twice.
        _monitor = IoC.Resolve<MonitorStatus>();
        _monitor.TrimChanged -= HandleMonitorTrimChanged;
        _monitor.TrimChanged += HandleMonitorTrimChanged;
    }
    /// <summary>
    /// Only TrimChanged clicks are acted on; other click types return immediately.
    /// </summary>
    void HandleMonitorTrimChanged(object sender, ClickEventArgs e)
    {
        if (e.ClickType != ClickType.TrimChanged)
            return;

        // The event may arrive off the UI thread, so the refresh is posted to it; when the
        // fragment is detached Activity is null and the refresh is skipped.
        Activity?.RunOnUiThread(() => UpdateCurrentValues());
    }
    /// <summary>
    /// Undoes what OnCreateView set up. Without the unsubscribes, the long-lived services would
    /// keep calling handlers that reference destroyed views.
    /// </summary>
    public override void OnDestroyView()
    {
        base.OnDestroyView();

        // Stop receiving monitor INPUT values
        ViewModel.MonitorStatus.InputValuesNeeded = false;

        // Stop listening for monitor trim changes
        if (_monitor != null)
            _monitor.TrimChanged -= HandleMonitorTrimChanged;

        // Stop listening for drive mode changes
        if (_dmManager != null)
            _dmManager.DriveModeActivated -= HandleDriveModeActivated;
    }
    /// <summary>
    /// Unlike the monitor wire-up this subscribes without removing first, so it relies on
    /// OnDestroyView to remove the handler before the next OnCreateView.
    /// </summary>
    void WireUpDriveModeChanged()
    {
        _dmManager = IoC.Resolve<DriveModeManager>();
        _dmManager.DriveModeActivated += HandleDriveModeActivated;
    }
    /// <summary>
    /// The view model reloads its values for the new drive mode first, then a full ApplySettings
    /// pushes them into every control on the UI thread. Control change handlers fire as the
    /// controls move and write the same values back into the model.
    /// </summary>
    void HandleDriveModeActivated(object sender, EventArgs e)
    {
        ViewModel.UpdateDriveModeValues();
        Activity?.RunOnUiThread(ApplySettings);
    }
}
