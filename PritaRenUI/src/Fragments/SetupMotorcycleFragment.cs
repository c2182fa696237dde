/*
 * Binds the motorcycle setup screen's trimmer buttons, sliders and reverse switch to the current
 * model's settings in both directions. OnCreateView inflates the layout and then runs FindViews,
 * ApplySettings and RegisterEventHandlers in that order, so controls exist before values are
 * pushed into them. The _updateInProgress flag is shared between ApplySettings and every handler
 * so that loading values does not write them back. Aux feature slots 1 to 4 of the current drive
 * mode hold flywheel ESC, front brake trim, MS6X gain and front brake travel, and each button
 * handler for a slot sets its behavior before its input button and then validates across drive
 * modes.
 */
using System.Linq;

using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.Core.ViewModels;
using PritaRen.Core.Models;
using PritaRen.UI.Common;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
    /// <summary>
    /// Display fragment for the SetupMotorcycle page in the SetupSubview.
    /// </summary>
    [Register("pritaren.ui.fragments.SetupMotorcycleFragment")]
    public class SetupMotorcycleFragment : PritaRenFragmentBase<SetupMotorcycleViewModel>
    {
        /// <summary>
        /// The front brake trim button and the front brake steps slider both read and write aux
        /// feature slot 2 of the current drive mode.
        /// </summary>
        private TrimmerButton _frontBrakeTrimButton;
        /// <summary>
        /// Reads and writes aux feature slot 4 of the current drive mode.
        /// </summary>
        private TrimmerButton _frontBrakeTravelButton;
        private Slider _frontBrakeStepsSlider;
        private TrimmerButton _steeringTrimButton;
        private Slider _steeringStepsSlider;
        /// <summary>
        /// Reads and writes aux feature slot 1, the only slot configured here as momentary.
        /// </summary>
        private TrimmerButton _flywheelESCButton;
        /// <summary>
        /// Reads and writes aux feature slot 3 of the current drive mode.
        /// </summary>
        private TrimmerButton _MS6XGainButton;
        /// <summary>
        /// Display only: it is disabled in ApplySettings and no handler is registered for it.
        /// </summary>
        private TrimmerButton _driveModeButton;
        private TrimmerButton _throttleTrimButton;
        private Slider _throttleStepsSlider;
        private Slider _ThrottleRateSlider;
        /// <summary>
        /// Mirrors the reverse setting of the first steering channel, which is stored on the model
        /// rather than on a drive mode.
        /// </summary>
        private Switch _revSwitch;
        /// <summary>
        /// True only while ApplySettings is pushing model values into the controls; every handler
        /// returns early while it is set.
        /// </summary>
        private bool _updateInProgress;

        /// <summary>
        /// Constructor for the setup motorcycle fragment.
        /// </summary>
        /// <param name="jsonParams">Parameters for the fragment as json.</param>
        public SetupMotorcycleFragment(string jsonParams)
            : base(jsonParams)
        {
        }

        /// <summary>
        /// Called when the view is created in android.
        /// </summary>
        /// <param name="inflater">inflater to create the view.</param>
        /// <param name="container">container for the view.</param>
        /// <param name="savedInstanceState">saved state object for the view.</param>
        /// <returns>The view object inflated.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = inflater.Inflate(Resource.Layout.SetupMotorcycle, null);
            // Most lookups in FindViews use MainView rather than the passed view, so MainView must
            // be assigned before this call.
            this.FindViews(MainView);
            // Values are loaded before handlers are attached, and the guard flag also blocks any
            // change events raised during the load.
            this.ApplySettings();
            this.RegisterEventHandlers();

            return MainView;
        }
        
        /// <summary>
        /// Called when the view is being destroyed. Run teardown code.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        /// <summary>
        /// FindViewById returns null when an id is missing from the inflated layout, which would
        /// surface later as a NullReferenceException in ApplySettings.
        /// </summary>
        private void FindViews(View view)
        {
            _ThrottleRateSlider = view.FindViewById<Slider>(Resource.Id.ThrottleRateSlider);
            _revSwitch = view.FindViewById<Switch>(Resource.Id.ChannelPropsReverse);
            _frontBrakeTrimButton = MainView.FindViewById<TrimmerButton>(Resource.Id.FrontBrakeTrimTrimmerButton);
            _frontBrakeTravelButton = MainView.FindViewById<TrimmerButton>(Resource.Id.FrontBrakeTravelTrimmerButton);
            _steeringTrimButton = MainView.FindViewById<TrimmerButton>(Resource.Id.SteeringTrimTrimmerButton);
            _flywheelESCButton = MainView.FindViewById<TrimmerButton>(Resource.Id.FlywheelESCTrimmerButton);
            _MS6XGainButton = MainView.FindViewById<TrimmerButton>(Resource.Id.MS6XGainTrimmerButton);
            _driveModeButton = MainView.FindViewById<TrimmerButton>(Resource.Id.DriveModeTrimmerButton);
            _frontBrakeStepsSlider = MainView.FindViewById<Slider>(Resource.Id.FrontBrakeTrimStepsSlider);
            _steeringStepsSlider = MainView.FindViewById<Slider>(Resource.Id.SteeringTrimStepsSlider);
            _throttleTrimButton = MainView.FindViewById<TrimmerButton>(Resource.Id.ThrottleTrimTrimmerButton);
            _throttleStepsSlider = MainView.FindViewById<Slider>(Resource.Id.ThrottleTrimStepsSlider);
        }

        private void ApplySettings()
        {
            //Prevent settings change events from firing during settings load. These events will
            //write a new in-memory setting. Set this bool when starting to
            //set the status of controls and then clear it when finished.
            _updateInProgress = true;

            // Values are read once from the drive mode that is current when the view is created;
            // this fragment does not reload them when the drive mode changes.
            _ThrottleRateSlider.CurrentValue = ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake.ThrottleRate;
            _throttleStepsSlider.CurrentValue = ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake.TrimSteps;
            _throttleTrimButton.SelectedTrimmer = ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake.TrimOtfButton;
            // Needs at least one steering channel, or the index throws.
            _revSwitch.Checked = ViewModel.CurrentModel.SteeringChannels[0].ReverseChannel;
            _steeringTrimButton.SelectedTrimmer = ViewModel.CurrentModel.CurrentDriveMode.Steering.TrimOtfButton;
            _steeringStepsSlider.CurrentValue = ViewModel.CurrentModel.CurrentDriveMode.Steering.TrimSteps;

            _driveModeButton.SelectedTrimmer = ViewModel.CurrentModel.DriveModeOtfButton;
            // Disabled after its value is set, so the current button is shown but cannot be
            // changed on this screen.
            _driveModeButton.Enabled = false;
            // Needs at least five aux feature entries on the current drive mode, since indexes 1
            // through 4 are read; slot 0 is left untouched.
            _flywheelESCButton.SelectedTrimmer = ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[1].InputOtfButton;
            _frontBrakeTrimButton.SelectedTrimmer = ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[2].InputOtfButton;
            _frontBrakeStepsSlider.CurrentValue = ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[2].TrimSteps;
            _MS6XGainButton.SelectedTrimmer = ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[3].InputOtfButton;
            _frontBrakeTravelButton.SelectedTrimmer = ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[4].InputOtfButton;

            //Turn off the flag to process settings change events.
            _updateInProgress = false;
        }

        /// <summary>
        /// Each slider handler casts CurrentValue to int, which drops any fractional part, so a
        /// value of 12.7 is stored as 12.
        /// </summary>
        private void RegisterEventHandlers()
        {
            _ThrottleRateSlider.CurrentValueChanged += (s, a) =>
            {
                if (_updateInProgress)
                    return;

                ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake.ThrottleRate = (int)_ThrottleRateSlider.CurrentValue;
            };

            _revSwitch.CheckedChange += (s, a) =>
                {
                    if (_updateInProgress)
                        return;

                    // Writes the model-level reverse flag, so the change is not tied to the
                    // current drive mode.
                    ViewModel.CurrentModel.SteeringChannels[0].ReverseChannel = _revSwitch.Checked;
                };

            _throttleTrimButton.SelectedTrimmerChanged += (sender, args) =>
                {
                    if (_updateInProgress)
                        return;

                    ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake.TrimOtfButton = _throttleTrimButton.SelectedTrimmer;
                };

            _throttleStepsSlider.CurrentValueChanged += (s, a) =>
                {
                    if (_updateInProgress)
                        return;

                    ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake.TrimSteps = (int)_throttleStepsSlider.CurrentValue;
                };

            _frontBrakeTrimButton.SelectedTrimmerChanged += (sender, args) =>
                {
                    if (_updateInProgress)
                        return;

                    // The trimmer type and aux type are written before the chosen button, and
                    // ValidateAuxFeatureAcrossDriveModes runs only after all three, so it sees the
                    // complete slot; slots 1, 3 and 4 follow the same sequence.
                    ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[2].TrimmerType = TrimmerBehavior.Toggle;
                    ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[2].AuxType = AuxBehavior.LimitRate;
                    ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[2].InputOtfButton = _frontBrakeTrimButton.SelectedTrimmer;
                    ViewModel.CurrentModel.ValidateAuxFeatureAcrossDriveModes();
                };

            _frontBrakeStepsSlider.CurrentValueChanged += (s, a) =>
            {
                if (_updateInProgress)
                    return;

                // Changes only the step count and, unlike the button handlers, does not run
                // cross-drive-mode validation.
                ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[2].TrimSteps = (int)_frontBrakeStepsSlider.CurrentValue;
            };

            _frontBrakeTravelButton.SelectedTrimmerChanged += (sender, args) =>
                {
                    if (_updateInProgress)
                        return;

                    ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[4].TrimmerType = TrimmerBehavior.Toggle;
                    // Slot 4 gets the same Toggle and TravelTrim pairing as the MS6X gain slot 3.
                    ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[4].AuxType = AuxBehavior.TravelTrim;
                    ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[4].InputOtfButton = _frontBrakeTravelButton.SelectedTrimmer;
                    ViewModel.CurrentModel.ValidateAuxFeatureAcrossDriveModes();
                };

            _steeringTrimButton.SelectedTrimmerChanged += (sender, args) =>
                {
                    if (_updateInProgress)
                        return;

                    ViewModel.CurrentModel.CurrentDriveMode.Steering.TrimOtfButton = _steeringTrimButton.SelectedTrimmer;
                };

            _steeringStepsSlider.CurrentValueChanged += (s, a) =>
            {
                if (_updateInProgress)
                    return;

                ViewModel.CurrentModel.CurrentDriveMode.Steering.TrimSteps = (int)_steeringStepsSlider.CurrentValue;
            };

            _flywheelESCButton.SelectedTrimmerChanged += (sender, args) =>
                {
                    if (_updateInProgress)
                        return;

                    // Momentary with a bidirectional option, unlike the toggle behavior used for
                    // slots 2, 3 and 4.
                    ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[1].TrimmerType = TrimmerBehavior.Momentary;
                    ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[1].TrimmerMomentaryOption = TrimmerMomentaryOption.Bidirectional;
                    ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[1].AuxType = AuxBehavior.FlywheelEsc;
                    ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[1].InputOtfButton = _flywheelESCButton.SelectedTrimmer;
                    ViewModel.CurrentModel.ValidateAuxFeatureAcrossDriveModes();
                };

            _MS6XGainButton.SelectedTrimmerChanged += (sender, args) =>
                {
                    if (_updateInProgress)
                        return;

                    ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[3].TrimmerType = TrimmerBehavior.Toggle;
                    ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[3].AuxType = AuxBehavior.TravelTrim;
                    ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[3].InputOtfButton = _MS6XGainButton.SelectedTrimmer;
                    ViewModel.CurrentModel.ValidateAuxFeatureAcrossDriveModes();
                };
        }
    }
}
