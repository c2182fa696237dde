/*
 * Edits the settings of one auxiliary channel. OnCreateView inflates the layout, fills the widgets
 * from ViewModel.Values, then hooks widget events that write each user change back into
 * ViewModel.Values. While ApplySettings writes to the widgets, the _updateInProgress flag makes
 * those handlers return early, so the model is not written back with its own values. Which type
 * radios, the trim-steps slider and the momentary group are visible depends on InputOtfButton and
 * TrimmerType. That layout is recomputed when either property changes, when a drive mode is
 * activated, and after the monitor reports an initialized trim. OnDestroyView removes the
 * subscriptions to ViewModel.Values, the drive-mode manager and the monitor.
 */
using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using PritaRen.UI.Views;
using PritaRen.UI.Activities;
using PritaRen.UI.Common;
using Utils = PritaRen.UI.Common.Utils;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using ViewUtils = PritaRen.UI.Common.Utils;
using PritaRen.Core.Services;
using PritaRen.Core.Extensions;

namespace PritaRen.UI.Fragments
{
	[Register("pritaren.ui.fragments.SetupAuxFragment")]
	public class SetupAuxFragment : PritaRenFragmentBase<SetupAuxViewModel>
	{
        /// <summary>
        /// Built from the main view, the default range labels and the view model; after a monitor
        /// trim initialization it is asked to refresh its monitor values.
        /// </summary>
        private ChannelGroupViewHelper _helper;

        /// <summary>
        /// Character limits applied to the abbreviation and name edit boxes through SetMaxLength in
        /// FindViews.
        /// </summary>
        const int MAX_SHORT_NAME_LEN = 4;
        const int MAX_LONG_NAME_LEN = 16;

        private RadioButton _radio2pos;
        private RadioButton _radio3pos;
        private RadioButton _radioLinear;
        private RadioButton _radioMomentary;
        private RadioButton _radioToggle;
        private RadioGroup  _typeGroup;
        private RadioGroup _momentaryGroup;
        private Slider _trimSteps;
        /// <summary>
        /// Re-entrancy guard for UpdateViewVisibility. Checking a radio there can raise
        /// CheckedChange, which sets TrimmerType and raises PropertyChanged. That event calls
        /// UpdateViewVisibility again, and this flag makes the nested call return at once.
        /// </summary>
        private bool _ignoreUpdates;
        private DriveModeManager _dmManager;
        /// <summary>
        /// Set only while ApplySettings copies model values into the widgets; every widget handler
        /// returns early while it is true.
        /// </summary>
        private bool _updateInProgress;
        private MonitorStatus _monitor;

        public SetupAuxFragment(string jsonParams) : base(jsonParams) { }

        private TextView _auxScreenTitle;
        private EditTextExt _auxNameEditText;
        private EditTextExt _auxAbbrEditText;
        private TrimmerButton _inputOtfButton;
        private Slider _servoSpeedSlider;
        private TrimmerButton _speedOtfButton;

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflated with no parent, so the layout is not attached here; the caller receives it
            // as the return value.
            MainView = inflater.Inflate(Resource.Layout.SetupAux, (ViewGroup)null);

            var defaultLabels = Resources.GetStringArray(Resource.Array.DefaultRangeLabels);

            _helper = new ChannelGroupViewHelper(this, MainView, defaultLabels, ViewModel);

            FindViews(MainView);

            // Must run after FindViews, because it writes to the widget fields that FindViews
            // assigns.
            ApplySettings();

            UpdateViewVisibility(ViewModel.Values.InputOtfButton, ViewModel.Values.TrimmerType);

            // Must run before OnDestroyView can be called, since that method unsubscribes from
            // _dmManager without a null check.
            WireUpDriveModeChanged();

            RegisterEventHandlers();

            WireUpMonitorTrimChanged();

            ViewModel.Values.PropertyChanged += HandleAuxSettingsChanged;

            return MainView;
        }

        private void FindViews(View view)
        {
            // The caller passes MainView as view, so the MainView lookups and the view lookups
            // search the same tree.
            _auxScreenTitle = MainView.FindViewById<TextView>(Resource.Id.AuxScreenTitle);
            _auxNameEditText = MainView.FindViewById<EditTextExt>(Resource.Id.AuxNameEditText);
            _auxNameEditText.SetMaxLength(MAX_LONG_NAME_LEN);
            _auxAbbrEditText = MainView.FindViewById<EditTextExt>(Resource.Id.AuxAbbrEditText);
            _auxAbbrEditText.SetMaxLength(MAX_SHORT_NAME_LEN);
            _inputOtfButton = MainView.FindViewById<TrimmerButton>(Resource.Id.InputOtfBtn);
            _servoSpeedSlider = MainView.FindViewById<Slider>(Resource.Id.AuxServoSpeedSlider);
            _speedOtfButton = MainView.FindViewById<TrimmerButton>(Resource.Id.AuxSpeedOtfButton);
            _radio2pos = view.FindViewById<RadioButton>(Resource.Id.SetupAuxButtonType2Pos);
            _radio3pos = view.FindViewById<RadioButton>(Resource.Id.SetupAuxButtonType3Pos);
            _radioLinear = view.FindViewById<RadioButton>(Resource.Id.SetupAuxButtonTypeLinear);
            _radioToggle = view.FindViewById<RadioButton>(Resource.Id.SetupAuxButtonTypeToggle);
            _radioMomentary = view.FindViewById<RadioButton>(Resource.Id.SetupAuxButtonTypeMomentary);
            _typeGroup = view.FindViewById<RadioGroup>(Resource.Id.SetupAuxButtonType);
            _momentaryGroup = view.FindViewById<RadioGroup>(Resource.Id.SetupAuxMomentaryOption);
            _trimSteps = view.FindViewById<Slider>(Resource.Id.SetupAuxButtonTrimSteps);
        }

        private void ApplySettings()
        {
            _updateInProgress = true;
            _auxScreenTitle.Text = ViewModel.Values.Name;
            _auxNameEditText.Text = ViewModel.Values.Name;
            _auxAbbrEditText.Text = ViewModel.Values.Abbr;
            _inputOtfButton.SelectedTrimmer = ViewModel.Values.InputOtfButton;
            // The enum value is used as a radio index, so the order of the radios in each group
            // must match the order of the TrimmerBehavior and TrimmerMomentaryOption values.
            ViewUtils.SetGroupSelectedIndex(_typeGroup, (int)ViewModel.Values.TrimmerType);
            ViewUtils.SetGroupSelectedIndex(_momentaryGroup, (int)ViewModel.Values.TrimmerMomentaryOption);
            _trimSteps.CurrentValue = ViewModel.Values.TrimSteps;
            _servoSpeedSlider.CurrentValue = ViewModel.Values.ServoSpeed;
            _speedOtfButton.SelectedTrimmer = ViewModel.Values.SpeedOtfButton;
            _updateInProgress = false;
        }

        private void RegisterEventHandlers()
        {
            // Every handler below returns early while _updateInProgress is set, so only user edits
            // reach the model.
            _auxNameEditText.TextChanged += (sender, args) =>
            {
                if (_updateInProgress)
                {
                    return;
                }

                ViewModel.Values.Name = _auxNameEditText.Text;
                // Keeps the screen title in step with the name as it is typed.
                _auxScreenTitle.Text = ViewModel.Values.Name;
            };

            _auxAbbrEditText.TextChanged += (sender, args) =>
            {
                if (_updateInProgress)
                {
                    return;
                }

                ViewModel.Values.Abbr = _auxAbbrEditText.Text;
            };

            _inputOtfButton.SelectedTrimmerChanged += (sender, args) =>
            {
                if (_updateInProgress)
                {
                    return;
                }

                // Picking any input button also switches the aux behavior to Button before the
                // trimmer itself is stored.
                ViewModel.Values.AuxType = AuxBehavior.Button;

                ViewModel.Values.InputOtfButton = _inputOtfButton.SelectedTrimmer;
            };

            _typeGroup.CheckedChange += (sender, args) =>
            {
                if (_updateInProgress)
                {
                    return;
                }

                // Reverse of the index mapping in ApplySettings; the radio order and the enum
                // order must agree.
                ViewModel.Values.TrimmerType = (TrimmerBehavior)ViewUtils.GetGroupSelectedIndex(_typeGroup);
            };

            _momentaryGroup.CheckedChange += (sender, args) =>
            {
                if (_updateInProgress)
                {
                    return;
                }

                ViewModel.Values.TrimmerMomentaryOption = (TrimmerMomentaryOption)ViewUtils.GetGroupSelectedIndex(_momentaryGroup);
            };

            _trimSteps.CurrentValueChanged += (s, a) =>
            {
                if (_updateInProgress)
                {
                    return;
                }

                // The cast truncates toward zero, for example a slider value of 3.7 is stored as
                // 3.
                ViewModel.Values.TrimSteps = (int)_trimSteps.CurrentValue;
            };

            _servoSpeedSlider.CurrentValueChanged += (s, a) =>
            {
                if (_updateInProgress)
                {
                    return;
                }

                ViewModel.Values.ServoSpeed = (int)_servoSpeedSlider.CurrentValue;
            };

            _speedOtfButton.SelectedTrimmerChanged += (sender, args) =>
            {
                if (_updateInProgress)
                {
                    return;
                }

                ViewModel.Values.SpeedOtfButton = _speedOtfButton.SelectedTrimmer;
            };
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            ViewModel.Values.PropertyChanged -= HandleAuxSettingsChanged;
            _dmManager.DriveModeActivated -= HandleDriveModeActivated;

            // Guarded because _monitor is assigned only when WireUpMonitorTrimChanged has run.
            if (_monitor != null)
            {
                _monitor.TrimChanged -= HandleMonitorTrimChanged;
            }
        }

        private void HandleAuxSettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A substring match, so any property whose name contains either string also triggers a
            // layout update.
            if (!e.PropertyName.Contains("InputOtfButton") && !e.PropertyName.Contains("TrimmerType"))
            {
                return;
            }

            UpdateViewVisibility(ViewModel.Values.InputOtfButton, ViewModel.Values.TrimmerType);
        }

        /// <summary>
        /// Starts by hiding the momentary group, then shows controls for the trimmer kind. A
        /// trimmer with TrimStepping shows the steps slider and the 2-pos, 3-pos and linear radios.
        /// A button shows only toggle and momentary. Anything else hides the type group and the
        /// steps slider.
        /// </summary>
        private void UpdateViewVisibility(Trimmer trimmer, TrimmerBehavior behavior)
        {
            if (_ignoreUpdates)
            {
                return;
            }

            _ignoreUpdates = true;
            _momentaryGroup.Visibility = ViewStates.Gone;

            if (TrimmerHelper.IsTrimmer(trimmer))
            {
                TurnOnTrimmerSettings(behavior);
            }
            else if (TrimmerHelper.IsButton(trimmer))
            {
                TurnOnButtonSettings();
            }
            else
            {
                _typeGroup.Visibility = _trimSteps.Visibility = ViewStates.Gone;
            }

            _ignoreUpdates = false;
        }

        private void TurnOnButtonSettings()
        {
            _trimSteps.Visibility = ViewStates.Gone;
            _radio2pos.Visibility = _radio3pos.Visibility = _radioLinear.Visibility = ViewStates.Gone;
            _radioToggle.Visibility = _radioMomentary.Visibility = ViewStates.Visible;

            // If the checked radio is now hidden, toggle is checked instead. This can raise
            // CheckedChange and so change TrimmerType in the model.
            if (_radio2pos.Checked || _radio3pos.Checked || _radioLinear.Checked)
            {
                _radioToggle.Checked = true;
            }

            _typeGroup.Visibility = ViewStates.Visible;
        }

        private void TurnOnTrimmerSettings(TrimmerBehavior behavior)
        {
            // Any behavior other than TrimStepping hides the steps slider and shows the momentary
            // options.
            if (behavior == TrimmerBehavior.TrimStepping)
            {
                _trimSteps.Visibility = ViewStates.Visible;
            }
            else
            {
                _trimSteps.Visibility = ViewStates.Gone;
                _momentaryGroup.Visibility = ViewStates.Visible;
            }

            _radio2pos.Visibility = _radio3pos.Visibility = _radioLinear.Visibility = ViewStates.Visible;
            _radioToggle.Visibility = _radioMomentary.Visibility = ViewStates.Gone;

            // Likewise, moves a hidden toggle or momentary selection to 2-pos.
            if (_radioToggle.Checked || _radioMomentary.Checked)
            {
                _radio2pos.Checked = true;
            }

            _typeGroup.Visibility = ViewStates.Visible;
        }

        private void WireUpDriveModeChanged()
        {
            _dmManager = Core.Globals.IoC.Resolve<DriveModeManager>();
            _dmManager.DriveModeActivated += HandleDriveModeActivated;
        }

        private void HandleDriveModeActivated(object sender, EventArgs e)
        {
            // Marshals the layout update onto the UI thread, where view properties must be
            // changed.
            Activity.RunOnUiThread(() =>
            {
                UpdateViewVisibility(ViewModel.Values.InputOtfButton, ViewModel.Values.TrimmerType);
            });
        }

        private void WireUpMonitorTrimChanged()
        {
            _monitor = Core.Globals.IoC.Resolve<MonitorStatus>();
            // Removing the handler before adding it keeps it from being subscribed twice on the
            // same monitor instance.
            _monitor.TrimChanged -= HandleMonitorTrimChanged;
            _monitor.TrimChanged += HandleMonitorTrimChanged;
        }

        private void UpdateCurrentValues()
        {
            // Re-reads every value into the widgets with the update guard set, then refreshes the
            // helper's monitor display.
            ApplySettings();
            _helper.UpdateMonitorValues();
        }

        void HandleMonitorTrimChanged(object sender, ClickEventArgs e)
        {
            // Only Initialized clicks cause a refresh; all other click types are ignored.
            if (e.ClickType == ClickType.Initialized)
            {
                Activity.RunOnUiThread(() =>
                {
                    UpdateCurrentValues();
                });
            }
        }
    }
}
