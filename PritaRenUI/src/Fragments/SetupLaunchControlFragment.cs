/*
 * Edits the current model's launch settings on an Android screen. It covers which trimmers act as
 * on-the-fly controls for start, boost and curve selection, the boost percent, a launch speed for
 * each of five curves, the active curve, and the jump and alert options. OnCreateView inflates the
 * layout, finds the controls, fills both spinners, copies the model into the controls with
 * ApplySettings and only then registers handlers that write user changes back to
 * ViewModel.CurrentModel.LaunchSettings. A graph of the active curve drives the time and power
 * sliders through HandlePointSelected. Monitor clicks on the curve-select trimmer switch the shown
 * curve. OnDestroyView detaches the long-lived subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Utils;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
    /// <summary>
    /// Registers the class with the Android runtime under this Java name so the framework can
    /// create it by that name.
    /// </summary>
    [Android.Runtime.Register("pritaren.ui.fragments.SetupLaunchControlFragment")]
    public class SetupLaunchControlFragment : PritaRenFragmentBase<SetupLaunchControlViewModel>
    {
        #region Members

        /// <summary>
        /// Resolved from the IoC container in OnCreateView; it raises trimmer clicks and reports
        /// trimmer positions.
        /// </summary>
        private MonitorStatus _monitor;
        private Button _backButton;
        private Button _homeButton;

        private LaunchCurveGraph _launchGraph;
        private Button _deleteCustomBtn;
        /// <summary>
        /// FindControls looks this up with the same BoostSlider id as _boostSlider.
        /// </summary>
        private Slider _sliderBoost;
        private Slider _sliderTime;
        private Slider _sliderPower;
        private TextView _curveLabel;
        /// <summary>
        /// Read from resources in FindControls and used as the prefix of the curve label in
        /// SetLaunchCurve.
        /// </summary>
        private String _curveLabelText;

        private TrimmerButton _startOtf;
        private TrimmerButton _boostOtf;
        private LinearLayout _boostLayout;
        private Slider _boostSlider;
        private TrimmerButton _curveOtf;
        private LinearLayout _curveLayout;
        private Spinner _activeCurveSpinner;
        /// <summary>
        /// Its values come from SpeedUtils.LaunchSpeedDictionary, so it can only show speeds from
        /// that table.
        /// </summary>
        private ValuesSlider _durationSlider;
        /// <summary>
        /// The curve index that the graph and duration slider show. Only SetLaunchCurve sets it,
        /// and the duration slider handler writes speeds to this index.
        /// </summary>
        private int _currentCurveIdx;

        private Switch _jumpSwitch;
        private Switch _alertSwitch;
        private Spinner _alertSpinner;

        /// <summary>
        /// True while ApplySettings pushes model values into controls. Guarded handlers return
        /// early so those programmatic changes are not written back, and the trimmer handlers do
        /// not call ApplySettings again recursively.
        /// </summary>
        private bool _inUpdate;

        #endregion

        /// <summary>
        /// jsonParams is passed through to the base fragment unchanged.
        /// </summary>
        public SetupLaunchControlFragment(String jsonParams) : base(jsonParams)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Obtain the fragment view from the layout
            MainView = inflater.Inflate(Resource.Layout.SetupLaunchControl, null);

            // Asks the monitor for input values while the screen is open; OnDestroyView sets this
            // back to false.
            _monitor = PritaRen.Core.Globals.IoC.Resolve<MonitorStatus>();
            ViewModel.MonitorStatus.InputValuesNeeded = true;

            // Locate the controls within the fragment and set their values
            FindControls(MainView);
            SetupCurveSpinner();
            SetupNotificationSpinner();
            ApplySettings();
            RegisterEventHandlers();

            return MainView;
        }

        public override void OnDestroyView()
        {
            // The handler is only removed when OnCreateView has already resolved the monitor.
            if (_monitor != null)
            {
                _monitor.TrimmerClicked -= HandleMonitorTrimmerClicked;
            }
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            ViewModel.MonitorStatus.PropertyChanged -= MonitorStatus_PropertyChanged;
            base.OnDestroyView();
            // Turns off input values after base teardown, so the monitor stops supplying them once
            // the view is gone.
            ViewModel.MonitorStatus.InputValuesNeeded = false;
        }

        #region Event Handlers

        private void RegisterEventHandlers()
        {
            // Remove any existing event handlers
            ViewModel.MonitorStatus.PropertyChanged -= MonitorStatus_PropertyChanged;
            ViewModel.MonitorStatus.PropertyChanged += MonitorStatus_PropertyChanged;

            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            // Handlers on the view's own widgets are never removed; they are dropped along with
            // the views.
            _backButton.Click += (sender, args) => { GoBack(); };
            _homeButton.Click += (sender, args) => { ShowDashboardPage(DashboardPage.Home); };
            _deleteCustomBtn.Click += HandleCustomCurveDeleteBtnClick;

            _launchGraph.SelectedPointChanged += (s, a) => { HandlePointSelected(); };
            _sliderTime.CurrentValueChanged += (s, a) =>
            {
                // Writes only when the integer value differs. This skips the echo when
                // HandlePointSelected sets the slider from the graph.
                if (ViewModel.SelectedTime != (Int32)_sliderTime.CurrentValue)
                {
                    ViewModel.SelectedTime = (Int32)_sliderTime.CurrentValue;
                    // Moves the selected graph point so the graph matches the slider.
                    _launchGraph.SelectedTime = ViewModel.SelectedTime;
                }
            };
            _sliderPower.CurrentValueChanged += (s, a) =>
            {
                if (ViewModel.SelectedPower != (Int32)_sliderPower.CurrentValue)
                {
                    ViewModel.SelectedPower = (Int32)_sliderPower.CurrentValue;
                    _launchGraph.SelectedPower = ViewModel.SelectedPower;
                }
            };
            _startOtf.SelectedTrimmerChanged += (s, a) =>
            {
                if (_inUpdate)
                {
                    return;
                }

                // Stores the new trimmer, then ApplySettings refreshes every control from the
                // model under the _inUpdate guard.
                ViewModel.CurrentModel.LaunchSettings.StartOtfButton = _startOtf.SelectedTrimmer;
                ApplySettings();
            };
            _startOtf.ShowTrimDirection = false; // not supported by monitor
            _boostOtf.SelectedTrimmerChanged += (s, a) =>
            {
                if (_inUpdate)
                {
                    return;
                }
                
                ViewModel.CurrentModel.LaunchSettings.BoostOtfButton = _boostOtf.SelectedTrimmer;
                ApplySettings();
            };
            _boostOtf.ShowTrimDirection = false; // not supported by monitor
            _boostSlider.CurrentValueChanged += (s, a) =>
            {
                // Not guarded by _inUpdate, so when ApplySettings sets the slider, the same value
                // is written back.
                ViewModel.CurrentModel.LaunchSettings.BoostPercent = (Int32)_boostSlider.CurrentValue;
            };
            _durationSlider.CurrentValueChanged += (s, a) =>
            {
                // Stores the speed for the curve currently shown. SetLaunchCurve assigns this
                // slider, so switching curves can trigger this handler with that curve's own
                // speed.
                ViewModel.CurrentModel.LaunchSettings.SetLaunchSpeed(_currentCurveIdx, (Int32)_durationSlider.CurrentValue);
            };
            _curveOtf.SelectedTrimmerChanged += (s, a) =>
            {
                if (_inUpdate)
                {
                    return;
                }

                ViewModel.CurrentModel.LaunchSettings.CurveSelectOtfButton = _curveOtf.SelectedTrimmer;
                // With a curve trimmer assigned, the trimmer's physical position picks the curve
                // instead of the stored SelectedCurve. For example, a trimmer at position 3
                // selects spinner item 3 and shows curve 3.
                Int32 pos = ViewModel.CurrentModel.LaunchSettings.SelectedCurve;
                if (_curveOtf.SelectedTrimmer != Trimmer.None)
                {
                    pos = _monitor.GetTrimmerPosition(_curveOtf.SelectedTrimmer);
                }
                _activeCurveSpinner.SetSelection(pos);
                SetLaunchCurve(pos);

                ApplySettings();
            };
            _curveOtf.ShowTrimDirection = false; // not supported by monitor
            _activeCurveSpinner.ItemSelected += (s, a) =>
            {
                // Not guarded by _inUpdate, so any selection of the spinner, including
                // SetSelection calls, is stored as SelectedCurve and redraws the graph.
                Int32 selectedCurve = _activeCurveSpinner.SelectedItemPosition;

                ViewModel.CurrentModel.LaunchSettings.SelectedCurve = selectedCurve;
                SetLaunchCurve(selectedCurve);
                UpdateVisibility();
            };
            // Same remove-then-add pattern as above, so repeated registration leaves one
            // subscription on the shared monitor.
            _monitor.TrimmerClicked -= HandleMonitorTrimmerClicked;
            _monitor.TrimmerClicked += HandleMonitorTrimmerClicked;

            _jumpSwitch.CheckedChange += (s, e) =>
            {
                if (_inUpdate)
                {
                    return;
                }
                ViewModel.CurrentModel.LaunchSettings.JumpActive = _jumpSwitch.Checked;
            };
            _alertSwitch.CheckedChange += (s, e) =>
            {
                if (_inUpdate)
                {
                    return;
                }
                ViewModel.CurrentModel.LaunchSettings.AlertEnabled = _alertSwitch.Checked;
                // The notification choice is only shown while alerts are enabled.
                _alertSpinner.Visibility = _alertSwitch.Checked ? ViewStates.Visible : ViewStates.Gone;
            };
            _alertSpinner.ItemSelected += (s, e) =>
            {
                if (_inUpdate)
                {
                    return;
                }
                // The spinner position is cast straight to the enum, so the order of the
                // AlertNotificationType array resource must match the enum values.
                ViewModel.CurrentModel.LaunchSettings.AlertNotification = (AlertNotificationType)_alertSpinner.SelectedItemPosition;
            };
        }

        private void HandleMonitorTrimmerClicked(object sender, ClickEventArgs e)
        {
            // Both trimmers go through NormalizeTrimmer so they are compared in the same
            // normalized form.
            Trimmer normalized = _monitor.NormalizeTrimmer(e.Trimmer);
            Trimmer curveSelectOtf = _monitor.NormalizeTrimmer(_curveOtf.SelectedTrimmer);
            // Reacts only when a curve-select trimmer is assigned and that trimmer was clicked.
            if (curveSelectOtf != Trimmer.None && curveSelectOtf == normalized)
            {
                // The monitor sends trimmer click events before the trimmer position has been
                // updated. We need to use a callback to grab the trimmer position at the time execution
                // is called back.
                Application.SynchronizationContext.Post(_ =>
                {
                    Int32 pos = _monitor.GetTrimmerPosition(curveSelectOtf);
                    SetLaunchCurve(pos);
                    UpdateVisibility();
                }, null);
            }
        }

        private void SetupCurveSpinner()
        {
            // Five entries whose positions 0 to 4 are also the curve indices passed to
            // SetLaunchCurve and SetSelection.
            List<String> curveList = new List<String>()
            {
                "0",
                "1",
                "2",
                "3",
                "4"
            };

            ArrayAdapter<String> adapter = new ArrayAdapter<String>(Context, Resource.Layout.WidgetSpinnerItem, curveList.ToArray());
            adapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);
            _activeCurveSpinner.Adapter = adapter;
            _activeCurveSpinner.SetSelection(0);
        }

        private void SetupNotificationSpinner()
        {
            // Items come from a string array resource, and their positions map to
            // AlertNotificationType values.
            var adapter = ArrayAdapter.CreateFromResource(_alertSpinner.Context, Resource.Array.AlertNotificationType, Resource.Layout.WidgetSpinnerItem);
            adapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);
            _alertSpinner.Adapter = adapter;
        }

        /// <summary>
        /// Copies every stored launch setting into the controls, then recomputes which curve is
        /// shown and which layouts are visible. _inUpdate stays true throughout so guarded handlers
        /// ignore the resulting change events.
        /// </summary>
        private void ApplySettings()
        {
            _inUpdate = true;

            _startOtf.SelectedTrimmer = ViewModel.CurrentModel.LaunchSettings.StartOtfButton;
            _boostOtf.SelectedTrimmer = ViewModel.CurrentModel.LaunchSettings.BoostOtfButton;
            _boostSlider.CurrentValue = ViewModel.CurrentModel.LaunchSettings.BoostPercent;
            _curveOtf.SelectedTrimmer = ViewModel.CurrentModel.LaunchSettings.CurveSelectOtfButton;

            // Picks the same curve as the curve trimmer handler: the stored SelectedCurve, or the
            // trimmer position when a curve trimmer is assigned.
            Int32 pos = ViewModel.CurrentModel.LaunchSettings.SelectedCurve;
            if (_curveOtf.SelectedTrimmer != Trimmer.None)
            {
                pos = _monitor.GetTrimmerPosition(_curveOtf.SelectedTrimmer);
            }
            _activeCurveSpinner.SetSelection(pos);
            SetLaunchCurve(pos);
            UpdateVisibility();

            _jumpSwitch.Checked = ViewModel.CurrentModel.LaunchSettings.JumpActive;
            _alertSwitch.Checked = ViewModel.CurrentModel.LaunchSettings.AlertEnabled;
            // The enum value is used as the spinner position, the reverse of the alert spinner
            // handler.
            _alertSpinner.SetSelection((Int32)ViewModel.CurrentModel.LaunchSettings.AlertNotification);
            _alertSpinner.Visibility = _alertSwitch.Checked ? ViewStates.Visible : ViewStates.Gone;

            _inUpdate = false;
        }

        private void UpdateVisibility()
        {
            // The boost number layout is shown only when a boost trimmer is assigned. The active
            // curve spinner is shown only when no curve trimmer is assigned, because otherwise the
            // trimmer chooses the curve.
            _boostLayout.Visibility = _boostOtf.SelectedTrimmer == Trimmer.None ? ViewStates.Gone : ViewStates.Visible;
            _curveLayout.Visibility = _curveOtf.SelectedTrimmer == Trimmer.None ? ViewStates.Visible : ViewStates.Gone;
        }

        private void MonitorStatus_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Application.SynchronizationContext.Post(_ =>
            { 
                // nothing to do here ...
            }, null);
        }

        void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Contains matches any property name that includes InputMonitor. The null check covers
            // events that arrive before FindControls has run.
            if (e.PropertyName.Contains("InputMonitor") && _launchGraph != null)
            {
                _launchGraph.CurrentPercent = ViewModel.InputMonitor;
            }
        }

        #endregion

        #region Launch Curve Custom Handlers

        /// <summary>
        /// Makes the custom curve stub visible, inflating it through the
        /// SetViewStubVisibilityAndInflate extension.
        /// </summary>
        public void SetCurveInputsVisibility(View view)
        {
            var customCurveStub = view.FindViewById(Resource.Id.LaunchCustomCurve);
            customCurveStub.SetViewStubVisibilityAndInflate(this, ViewStates.Visible);
        }

        private void FindControls(View view)
        {
            // The footer buttons are found through MainView, and the rest through the view
            // argument; OnCreateView passes MainView, so both are the same tree.
            _backButton = MainView.FindViewById<Button>(Resource.Id.FooterBackButton);
            _homeButton = MainView.FindViewById<Button>(Resource.Id.FooterDashboardButton);
            _curveLabel = view.FindViewById<TextView>(Resource.Id.CurveLabel);
            _curveLabelText = Resources.GetString(Resource.String.Curve);
            _deleteCustomBtn = view.FindViewById<Button>(Resource.Id.DeletePointButton);

            _sliderBoost = view.FindViewById<Slider>(Resource.Id.BoostSlider);
            _sliderBoost.CurrentValue = 0;
            _sliderTime = view.FindViewById<Slider>(Resource.Id.CustomSurveXSlider);
            _sliderTime.CurrentValue = ViewModel.SelectedTime;
            _sliderTime.MinValue = ViewModel.SelectedTimeMin;
            _sliderTime.MaxValue = ViewModel.SelectedTimeMax;
            _sliderPower = view.FindViewById<Slider>(Resource.Id.CustomSurveYSlider);
            _sliderPower.CurrentValue = ViewModel.SelectedPower;
            _sliderPower.MinValue = ViewModel.SelectedPowerMin;
            _sliderPower.MaxValue = ViewModel.SelectedPowerMax;

            _launchGraph = view.FindViewById<LaunchCurveGraph>(Resource.Id.LaunchCurveGraph);
            _launchGraph.CurrentPercent = ViewModel.InputMonitor;
            // Both sliders start disabled; HandlePointSelected enables them only when the selected
            // point is not required.
            _sliderTime.Enabled = false;
            _sliderPower.Enabled = false;

            _startOtf = view.FindViewById<TrimmerButton>(Resource.Id.StartOtfButton);
            _boostOtf = view.FindViewById<TrimmerButton>(Resource.Id.BoostOtfButton);
            _boostLayout = view.FindViewById<LinearLayout>(Resource.Id.BoostNumberLayout);
            _boostSlider = view.FindViewById<Slider>(Resource.Id.BoostSlider);
            _curveOtf = view.FindViewById<TrimmerButton>(Resource.Id.CurveOtfButton);
            _curveLayout = view.FindViewById<LinearLayout>(Resource.Id.ActiveCurveNumberLayout);
            _activeCurveSpinner = view.FindViewById<Spinner>(Resource.Id.ActiveCurveSpinner);
            _durationSlider = view.FindViewById<ValuesSlider>(Resource.Id.TimeSlider);
            _durationSlider.ValueDictionary = SpeedUtils.LaunchSpeedDictionary();
            _jumpSwitch = view.FindViewById<Switch>(Resource.Id.JumpSwitch);
            _alertSwitch = view.FindViewById<Switch>(Resource.Id.AlertEnabledSwitch);
            _alertSpinner = view.FindViewById<Spinner>(Resource.Id.AlertNotification);
        }

        /// <summary>
        /// Shows curve curveIdx: it loads its points into the graph, selects point 1, syncs the
        /// duration slider and the point sliders, and relabels the curve.
        /// </summary>
        private void SetLaunchCurve(Int32 curveIdx)
        {
            _currentCurveIdx = curveIdx;
            _launchGraph.Points = ViewModel.CurrentModel.LaunchSettings.LaunchCurve(_currentCurveIdx);
            _launchGraph.SetSelectedPoint(1);

            Int32 launchSpeed = ViewModel.CurrentModel.LaunchSettings.LaunchSpeed(_currentCurveIdx);
            _durationSlider.CurrentValue = launchSpeed;
            // If the slider cannot hold the stored speed and settles on another value, that value
            // is saved so the model matches what is shown.
            if (_durationSlider.CurrentValue != launchSpeed)
            {
                ViewModel.CurrentModel.LaunchSettings.SetLaunchSpeed(_currentCurveIdx, (Int32)_durationSlider.CurrentValue);
            }

            HandlePointSelected();
            // The label is the resource text, a colon and the index. For example, index 2 gives
            // "<text>: 2".
            _curveLabel.Text = $"{_curveLabelText}: {_currentCurveIdx}";
        }
 
        private void HandleCustomCurveDeleteBtnClick(object sender, EventArgs e)
        {
            _launchGraph.DeleteSelectedPoint();
        }

        /// <summary>
        /// Copies the selected point's time and power, with their allowed ranges, into the view
        /// model and then into the sliders. Min and max are set before the current value so the new
        /// value is applied against the new range.
        /// </summary>
        protected void HandlePointSelected()
        {
            ViewModel.SelectedTime = _launchGraph.SelectedTime;
            ViewModel.SelectedTimeMin = _launchGraph.SelectedTimeMin;
            ViewModel.SelectedTimeMax = _launchGraph.SelectedTimeMax;
            _sliderTime.MinValue = ViewModel.SelectedTimeMin;
            _sliderTime.MaxValue = ViewModel.SelectedTimeMax;
            _sliderTime.CurrentValue = ViewModel.SelectedTime;

            ViewModel.SelectedPower = _launchGraph.SelectedPower;
            ViewModel.SelectedPowerMin = _launchGraph.SelectedPowerMin;
            ViewModel.SelectedPowerMax = _launchGraph.SelectedPowerMax;
            _sliderPower.MinValue = ViewModel.SelectedPowerMin;
            _sliderPower.MaxValue = ViewModel.SelectedPowerMax;
            _sliderPower.CurrentValue = ViewModel.SelectedPower;

            _deleteCustomBtn.Text = $"Delete P{_launchGraph.SelectedPointNum}";
            // Required points cannot be edited: their sliders are disabled and the delete button
            // turns grey. Other points get enabled sliders and a red delete button.
            if (_launchGraph.SelectedPointIsRequired)
            {
                _sliderTime.Enabled = false;
                _sliderPower.Enabled = false;
                _deleteCustomBtn.Background = Resources.GetDrawable(Resource.Drawable.WidgetButtonGreyHalf, null);
            }
            else
            {
                _sliderTime.Enabled = true;
                _sliderPower.Enabled = true;
                _deleteCustomBtn.Background = Resources.GetDrawable(Resource.Drawable.WidgetButtonRedHalf, null);
            }

            _sliderTime.Label = $"Point {_launchGraph.SelectedPointNum}  -  Time";
            _sliderPower.Label = $"Point {_launchGraph.SelectedPointNum}  -  Power";
        }

        #endregion
    }
}
