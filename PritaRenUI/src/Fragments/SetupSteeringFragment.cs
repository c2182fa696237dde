/*
 * Binds the steering setup screen's sliders, trimmer buttons and trim-mode radio group to
 * ViewModel.Values and refreshes them from three outside sources: drive-mode activation, trim
 * presses reported by MonitorStatus, and AwsMode changes on the current drive mode's steering
 * object. OnCreateView builds the curve helper, asks the monitor for input values, loads the
 * controls under the _updateInProgress guard, sets up the AWS label, subscribes to the outside
 * events, and finally attaches control handlers. OnDestroyView undoes each subscription and clears
 * the input-values request. Refreshes triggered by outside events are posted to the UI thread
 * before they touch any control.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.ViewModels;
using PritaRen.Core.Models;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using static PritaRen.Core.Globals;
using PritaRen.Core.Services;

namespace PritaRen.UI.Fragments
{
    /// <summary>
    /// Display fragment for the SetupSteering page in the SetupSubview.
    /// </summary>
    [Register("pritaren.ui.fragments.SetupSteeringFragment")]
    public class SetupSteeringFragment : PritaRenFragmentBase<SetupSteeringViewModel>
    {
        /// <summary>
        /// Holds a ChannelGroupCurveViewHelper, typed as its base class; UpdateCurrentValues relies
        /// on it to refresh monitor readouts.
        /// </summary>
        private ChannelGroupViewHelper _helper;
        /// <summary>
        /// Kept so that OnDestroyView unsubscribes from the same resolved instance it subscribed
        /// to.
        /// </summary>
        private DriveModeManager _dmManager;
        /// <summary>
        /// Kept for the same reason as _dmManager, for the TrimChanged event.
        /// </summary>
        private MonitorStatus _monitor;
        private Slider _speedSlider;
        private TrimmerButton _speedOtfButton;
        private Slider _frontRate;
        private TrimmerButton _frontRateOtfButton;
        private Slider _overrideSlider;
        private TrimmerButton _overrideOtfButton;
        private RadioGroup _trimModeGroup;
        private Slider _stepsSlider;
        private TrimmerButton _stepsOtfButton;
        private bool _updateInProgress;
        /// <summary>
        /// Non-null only when the model has electronic AWS and the steering object has been
        /// subscribed to.
        /// </summary>
        private INotifyPropertyChanged _awsSteering;

        /// <summary>
        /// Constructor for the setup steering fragment.
        /// </summary>
        /// <param name="jsonParams">Parameters for the fragment as json.</param>
        public SetupSteeringFragment(string jsonParams)
            : base(jsonParams)
        {
        }

        /// <summary>
        /// Called when the view is being first created in android.
        /// </summary>
        /// <param name="inflater">inflater to create the view.</param>
        /// <param name="container">container for the view.</param>
        /// <param name="savedInstanceState">saved state object for the view.</param>
        /// <returns>The view object inflated.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = inflater.Inflate(Resource.Layout.SetupSteering, null);

            var curveLabels = Resources.GetStringArray(Resource.Array.SteeringRangeLabels);
            // Created before ApplySettings, since UpdateCurrentValues calls into the helper.
            _helper = new ChannelGroupCurveViewHelper(ViewModel, this, MainView, curveLabels);

            // Turned on for the life of the view and turned off again in OnDestroyView.
            ViewModel.MonitorStatus.InputValuesNeeded = true;
            FindViews(MainView);
            ApplySettings();
            // Runs after FindViews because it writes the label of the front rate slider.
            ConditionallySetupAws();
            WireUpDriveModeChanged();
            WireUpMonitorTrimChanged();
            RegisterEventHandlers();

            return MainView;
        }
        
        /// <summary>
        /// Called when the view is being destroyed. Run teardown code.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // The steering object is only stored when the model has electronic AWS, so the handler
            // is removed from the object it was added to.
            if (_awsSteering != null)
            {
                _awsSteering.PropertyChanged -= HandleAwsModeChangedEvent;
                // Cleared so that a repeated OnDestroyView does not try to unsubscribe again.
                _awsSteering = null;
            }

            ViewModel.MonitorStatus.InputValuesNeeded = false;
            // The null checks cover a destroy without a completed OnCreateView, when nothing was
            // subscribed.
            if (_dmManager != null)
                _dmManager.DriveModeActivated -= HandleDriveModeActivated;
            if (_monitor != null)
                _monitor.TrimChanged -= HandleMonitorTrimChanged;
        }

        private void ConditionallySetupAws()
        {
            // For models without electronic AWS the rate slider keeps its layout label and no
            // property subscription is made.
            if (ViewModel.CurrentModel.ElecAws)
            {
                HandleAwsModeChanged(ViewModel.CurrentModel.CurrentDriveMode.Steering.AwsMode);
                // Captures the steering object of the drive mode that is current at this moment.
                _awsSteering = this.ViewModel.CurrentModel.CurrentDriveMode.Steering;
                _awsSteering.PropertyChanged += HandleAwsModeChangedEvent;
            }
        }

        private void FindViews(View view)
        {
            _speedSlider = MainView.FindViewById<Slider>(Resource.Id.ServoSpeedSlider);
            _speedOtfButton = MainView.FindViewById<TrimmerButton>(Resource.Id.SpeedOtfButton);
            _frontRate = view.FindViewById<Slider>(Resource.Id.SetupSteeringRateFront);
            _frontRateOtfButton = MainView.FindViewById<TrimmerButton>(Resource.Id.SetupSteeringRateTrimmer);
            _overrideSlider = MainView.FindViewById<Slider>(Resource.Id.SetupSteeringOverride);
            _overrideOtfButton = MainView.FindViewById<TrimmerButton>(Resource.Id.SetupSteeringOverrideTrimmer);
            _stepsSlider = MainView.FindViewById<Slider>(Resource.Id.TrimStepsSlider);
            _stepsOtfButton = MainView.FindViewById<TrimmerButton>(Resource.Id.TrimOtfButton);
            _trimModeGroup = view.FindViewById<RadioGroup>(Resource.Id.TrimModeGroup);
        }

        /// <summary>
        /// Refreshes only slider values and monitor readouts, not trimmer buttons or trim mode,
        /// which is the part a trim press can change.
        /// </summary>
        private void UpdateCurrentValues()
        {
            _speedSlider.CurrentValue = ViewModel.Values.ServoSpeed;
            _frontRate.CurrentValue = ViewModel.Values.Rate;
            _overrideSlider.CurrentValue = ViewModel.Values.OverrideRate;
            _stepsSlider.CurrentValue = ViewModel.Values.TrimSteps;
            _helper.UpdateMonitorValues();
        }

        private void ApplySettings()
        {
            //Prevent settings change events from firing during settings load. These events will
            //write a new in-memory setting. Set this bool when starting to
            //set the status of controls and then clear it when finished.
            _updateInProgress = true;

            UpdateCurrentValues();

            _speedOtfButton.SelectedTrimmer = ViewModel.Values.SpeedOtfButton;
            _frontRateOtfButton.SelectedTrimmer = ViewModel.Values.RateOtfButton;
            _overrideOtfButton.SelectedTrimmer = ViewModel.Values.OverrideOtfButton;
            // The TrimTypes value is used directly as the radio index, so enum order must match
            // button order in the layout; a TrimMode of 1 checks the second button, and the
            // handler at the CheckedChange event maps it back.
            Utils.SetGroupSelectedIndex(_trimModeGroup, (int)ViewModel.Values.TrimMode);
            _stepsOtfButton.SelectedTrimmer = ViewModel.Values.TrimOtfButton;

            //Turn off the flag to process settings change events.
            _updateInProgress = false;
        }

        private void RegisterEventHandlers()
        {
            _speedSlider.CurrentValueChanged += (s, a) =>
            {
                if (_updateInProgress)
                    return;

                ViewModel.Values.ServoSpeed = (int)_speedSlider.CurrentValue;
            };

            _speedOtfButton.SelectedTrimmerChanged += (sender, args) =>
            {
                if (_updateInProgress)
                    return;

                ViewModel.Values.SpeedOtfButton = _speedOtfButton.SelectedTrimmer;
            };

            _frontRate.CurrentValueChanged += (s, a) =>
            {
                if (_updateInProgress)
                    return;

                ViewModel.Values.Rate = (int)_frontRate.CurrentValue;
            };

            _frontRateOtfButton.SelectedTrimmerChanged += (sender, args) =>
            {
                if (_updateInProgress)
                    return;

                ViewModel.Values.RateOtfButton = _frontRateOtfButton.SelectedTrimmer;
            };

            _overrideSlider.CurrentValueChanged += (s, a) =>
            {
                if (_updateInProgress)
                    return;

                ViewModel.Values.OverrideRate = (int)_overrideSlider.CurrentValue;
            };

            _overrideOtfButton.SelectedTrimmerChanged += (sender, args) =>
            {
                if (_updateInProgress)
                    return;

                ViewModel.Values.OverrideOtfButton = _overrideOtfButton.SelectedTrimmer;
            };

            _trimModeGroup.CheckedChange += (sender, args) =>
            {
                if (_updateInProgress)
                    return;

                ViewModel.Values.TrimMode = (TrimTypes)Utils.GetGroupSelectedIndex(_trimModeGroup);
            };

            _stepsSlider.CurrentValueChanged += (s, a) =>
            {
                if (_updateInProgress)
                    return;

                ViewModel.Values.TrimSteps = (int)_stepsSlider.CurrentValue;
            };

            _stepsOtfButton.SelectedTrimmerChanged += (sender, args) =>
            {
                if (_updateInProgress)
                    return;

                ViewModel.Values.TrimOtfButton = _stepsOtfButton.SelectedTrimmer;
            };

        }

        private void HandleAwsModeChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            // Any property whose name contains "AwsMode" matches, and the mode is read from the
            // current drive mode rather than from the sender.
            if (e.PropertyName.Contains("AwsMode"))
                HandleAwsModeChanged(ViewModel.CurrentModel.CurrentDriveMode.Steering.AwsMode);
        }

        private void HandleAwsModeChanged(EAWSMode awsMode)
        {
            // Rear mode gets the rear label; every other mode gets the front AWS label.
            if (awsMode == EAWSMode.Rear)
                _frontRate.Label = Resources.GetString(Resource.String.SetupSteeringRateRear);
            else
                _frontRate.Label = Resources.GetString(Resource.String.SetupSteeringRateFrontAws);
        }

        private void WireUpDriveModeChanged()
        {
            _dmManager = IoC.Resolve<DriveModeManager>();
            _dmManager.DriveModeActivated += HandleDriveModeActivated;
        }

        private void WireUpMonitorTrimChanged()
        {
            _monitor = IoC.Resolve<MonitorStatus>();
            // Removing before adding keeps a single subscription if this runs again against the
            // same instance.
            _monitor.TrimChanged -= HandleMonitorTrimChanged;
            _monitor.TrimChanged += HandleMonitorTrimChanged;
        }

        /// <summary>
        /// The view model is refreshed first, then the label and controls are reloaded on the UI
        /// thread under the ApplySettings guard, so the reload is not written back.
        /// </summary>
        private void HandleDriveModeActivated(object sender, EventArgs e)
        {
            //drop in replacement like this since there is no drivemode selection on this page
            ViewModel.UpdateDriveModeValues();
            Activity.RunOnUiThread(() =>
                {
                    HandleAwsModeChanged(ViewModel.CurrentModel.CurrentDriveMode.Steering.AwsMode);
                    ApplySettings();
                });
        }

        private void HandleMonitorTrimChanged(object sender, ClickEventArgs e)
        {
            // Only presses refresh the values; other click types are ignored.
            if (e.ClickType == ClickType.Press)
            {
                Activity.RunOnUiThread(() =>
                {
                    UpdateCurrentValues();
                });
            }
        }
    }
}
