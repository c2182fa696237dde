/*
 * Shows launch-control status on a dashboard page: on view creation it reads the model's launch
 * settings to fill the start, boost and active-curve labels, draws the selected launch curve with
 * its duration, and tracks the throttle from monitor data. Trimmer clicks from the monitor are
 * checked against the curve-select button, which redraws the curve, and against the state trimmer
 * for the current curve, which refreshes the state label and drives the alert. While the page is
 * visible and that state reads READY, an alert plays once and, for every type but Message, repeats
 * on a timer until the state changes, the page hides or the view is destroyed. UI changes made
 * from event handlers are posted to the application's synchronization context.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using System.ComponentModel;
using System.Threading;
using System.Linq;
using Android.Content.Res;
using Android.Util;
using PritaRen.Core.Services;
using PritaRen.Core;
using Timer = System.Timers.Timer;

namespace PritaRen.UI.Pages
{
    [Register("pritaren.ui.fragments.DashboardLaunchPage")]
    public class DashboardLaunchPage : DashboardPageBase<DashboardLaunchViewModel>
    {
        /// <summary>
        /// Values match the positions read from the per-curve state trimmer: 0 is READY, 1 RUNNING,
        /// 2 FINISHED; GetLaunchStateText shows any other position as finished.
        /// </summary>
        private enum LaunchState
        {
            READY,
            RUNNING,
            FINISHED,
        }

        private MonitorStatus _monitor;
        private AlertManager _alertManager;
        private MonitorSlider _throttleSlider;
        private TextView _durationValue;
        private TextView _startValue;
        private TextView _boostValue;
        private TextView _activeCurveValue;

        /// <summary>
        /// Parallel arrays: the display name at index i belongs to the Trimmer value at index i of
        /// _trimmers.
        /// </summary>
        private string[] _trimmerNames;
        private Array _trimmers;
        /// <summary>
        /// Maps launch speed values to duration text; SetLaunchCurve looks each curve's speed up
        /// here.
        /// </summary>
        private Dictionary<int, string> _speedDictionary;
        private LaunchCurveGraph _launchGraph;
        private TextView _curveLabel;
        private TextView _stateLabel;

        private string _curveLabelText;
        /// <summary>
        /// Curve shown on the page; it also selects which state trimmer GetLaunchState reads, so
        /// SetLaunchCurve must set it before any state is queried.
        /// </summary>
        private int _currentCurveIdx;
        /// <summary>
        /// True only between OnPageView and OnPageHide; alerts start only while it is true.
        /// </summary>
        private bool _pageVisible;
        private string _alertMsg;

        /// <summary>
        /// Non-null only while a repeating alert runs; StartAlertTimer checks it so at most one
        /// timer exists.
        /// </summary>
        private Timer _alertTimer;
        /// <summary>
        /// Repeat interval of the alert timer in milliseconds.
        /// </summary>
        private const int TimerDuration = 2000;

        public DashboardLaunchPage() : base(string.Empty)
        {
        }

        public DashboardLaunchPage(string jsonParams) : base(jsonParams)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call resolves the view model and loads it from the page parameters, so it
            // must run before anything here reads ViewModel; it returns no view, so the layout is
            // inflated here.
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = inflater.Inflate(Resource.Layout.DashboardLaunch, null);

            _speedDictionary = SpeedUtils.LaunchSpeedDictionary();

            _monitor = IoC.Resolve<MonitorStatus>();
            _alertManager = IoC.Resolve<AlertManager>();

            // Read once here so later alerts, including those fired from the timer thread, do not
            // have to look up Resources.
            _alertMsg = Resources.GetString(Resource.String.MSG_LaunchControlActive);

            // Order matters: names must be loaded before ApplySettings formats labels, and
            // controls must be found before settings are written into them.
            SetupTrimmerNames();
            FindControls(MainView);
            ApplySettings();
            RegisterEventHandlers();
            UpdateThrottleLabel();

            return MainView;
        }

        #region Setup

        private void SetupTrimmerNames()
        {
            _trimmerNames = Resources.GetStringArray(Resource.Array.TrimmerNames);
            _trimmers = Enum.GetValues(typeof(Trimmer));
        }

        /// <summary>
        /// Finds the trimmer's position in Enum.GetValues order and takes the resource name at the
        /// same position, then drops any text from " (" on, so "Switch A (3 pos)" becomes "Switch
        /// A". A name starting with " (" is kept whole because the index must be above 0. If the
        /// trimmer is not in the enum array, its enum name is returned.
        /// </summary>
        private string GetTrimmerName(Trimmer trimmer)
        {
            var itemIdx = -1;
            for (var i = 0; i < _trimmers.Length; i++)
            {
                var value = (Trimmer)_trimmers.GetValue(i);
                if (value == trimmer)
                {
                    itemIdx = i;
                    break;
                }
            }

            if (itemIdx >= 0)
            {
                var name = _trimmerNames[itemIdx];
                
                var parenIdx = name.IndexOf(" (");
                if (parenIdx > 0)
                {
                    return name.Substring(0, parenIdx);
                }
                return name;
            }

            return $"{trimmer}";
        }

        #endregion

        #region Cleanup

        /// <summary>
        /// Unhooks both event sources and stops any alert timer so a destroyed view gets no more
        /// callbacks or alerts.
        /// </summary>
        public override void OnDestroyView()
        {
            ViewModel.MonitorStatus.PropertyChanged -= MonitorStatus_PropertyChanged;

            if (_monitor != null)
              _monitor.TrimmerClicked -= HandleMonitorTrimmerClicked;

            StopAlertTimer();

            base.OnDestroyView();
        }

        #endregion Cleanup

        #region Update UI

        private void FindControls(View view)
        {
            _throttleSlider = view.FindViewById<MonitorSlider>(Resource.Id.DashboardThrottleSlider);

            _durationValue = view.FindViewById<TextView>(Resource.Id.DurationLabel);
            _startValue = view.FindViewById<TextView>(Resource.Id.StartLabel);
            _boostValue = view.FindViewById<TextView>(Resource.Id.BoostLabel);
            _activeCurveValue = view.FindViewById<TextView>(Resource.Id.ActiveCurveLabel);

            _launchGraph = view.FindViewById<LaunchCurveGraph>(Resource.Id.LaunchCurveGraph);
            // The graph here only displays the curve, so taps are turned off.
            _launchGraph.TapEnabled = false;
            _curveLabel = view.FindViewById<TextView>(Resource.Id.CurveLabel);
            _curveLabelText = Resources.GetString(Resource.String.Curve);
            _stateLabel = view.FindViewById<TextView>(Resource.Id.StateLabel);
        }

        private void ApplySettings()
        {
            _startValue.Text = GetTrimmerName(ViewModel.CurrentModel.LaunchSettings.StartOtfButton);

            // The boost label adds the configured percent, e.g. "name - 30%", only when a boost
            // button is assigned; with none it shows just the name.
            var buttonName = GetTrimmerName(ViewModel.CurrentModel.LaunchSettings.BoostOtfButton);
            if (ViewModel.CurrentModel.LaunchSettings.BoostOtfButton != Trimmer.None)
            {
                _boostValue.Text = $"{buttonName} - {ViewModel.CurrentModel.LaunchSettings.BoostPercent}%";
            }
            else
            {
                _boostValue.Text = buttonName ?? "";
            }

            var activeCurve = ViewModel.CurrentModel.LaunchSettings.CurveSelectOtfButton;
            _activeCurveValue.Text = GetTrimmerName(activeCurve);

            // With no curve-select button the stored selected curve is used; otherwise the
            // button's current position is the curve index.
            int curveIdx;
            if (activeCurve == Trimmer.None)
            {
                curveIdx = ViewModel.CurrentModel.LaunchSettings.SelectedCurve;
            }
            else
            {
                curveIdx = _monitor.GetTrimmerPosition(activeCurve);
            }

            SetLaunchCurve(curveIdx);

            // Channel 1 is the channel whose description UpdateThrottleLabel puts on this slider;
            // MonitorStatus_PropertyChanged keeps the value current afterwards.
            _throttleSlider.CurrentPercent = ViewModel.MonitorStatus.Percent(1, true);
        }

        /// <summary>
        /// Stores the index first, then redraws graph, curve label, state label and duration from
        /// it; the state label reads the stored index, so the assignment has to come first.
        /// </summary>
        private void SetLaunchCurve(int curveIdx)
        {
            _currentCurveIdx = curveIdx;

            var points = ViewModel.CurrentModel.LaunchSettings.LaunchCurve(_currentCurveIdx);
            _launchGraph.Points = points;

            _curveLabel.Text = $"{_curveLabelText}: {_currentCurveIdx}";
            _stateLabel.Text = GetLaunchStateText();

            var speed = ViewModel.CurrentModel.LaunchSettings.LaunchSpeed(_currentCurveIdx);
            if (_speedDictionary.ContainsKey(speed))
            {
                _durationValue.Text = _speedDictionary[speed];
            }
            else
            {
                // Without an exact match, the loop picks the first key that is at or below the
                // speed while the key before it is above it; the first key can never match since
                // it is compared with itself. With keys enumerated as 100, 50, 10, a speed of 70
                // shows the text for 50, while 120 or 5 match nothing and leave "---".
                var time = "---";
                var dictValues = _speedDictionary.Keys.ToArray();
                var lastValue = dictValues[0];
                for (var i = 0; i < dictValues.Count(); i++)
                {
                    var value = dictValues[i];
                    if (speed < lastValue && speed >= value)
                    {
                        time = _speedDictionary[value];
                        break;
                    }
                    else
                    {
                        lastValue = value;
                    }
                }
                _durationValue.Text = time;
            }

        }

        /// <summary>
        /// Each curve has its own state trimmer at LAUNCH_STATE plus the curve index, so curve 2
        /// reads LAUNCH_STATE + 2; that trimmer's position is taken as a LaunchState.
        /// </summary>
        private LaunchState GetLaunchState()
        {
            var trimmer = Trimmer.LAUNCH_STATE + _currentCurveIdx;
            return (LaunchState)_monitor.GetTrimmerPosition(trimmer);
        }

        private string GetLaunchStateText()
        {
            var text = string.Empty;
            switch (GetLaunchState())
            {
                case LaunchState.READY:
                    text = Resources.GetString(Resource.String.Label_READY);
                    break;
                case LaunchState.RUNNING:
                    text = Resources.GetString(Resource.String.Label_RUNNING);
                    break;
                case LaunchState.FINISHED:
                default:
                    text = Resources.GetString(Resource.String.Label_Finished);
                    break;
            }

            return text;
        }

        /// <summary>
        /// Same " (" trimming as the private overload, for a name string already in hand.
        /// </summary>
        public static string GetTrimmerName(string name)
        {
            var parenIdx = name.IndexOf(" (");
            if (parenIdx > 0)
            {
                return name.Substring(0, parenIdx);
            }
            return name;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Each subscription is removed before being added so a repeated call leaves exactly one
        /// handler per event.
        /// </summary>
        private void RegisterEventHandlers()
        {
            ViewModel.MonitorStatus.PropertyChanged -= MonitorStatus_PropertyChanged;
            ViewModel.MonitorStatus.PropertyChanged += MonitorStatus_PropertyChanged;

            if (_monitor != null)
            {
                _monitor.TrimmerClicked -= HandleMonitorTrimmerClicked;
                _monitor.TrimmerClicked += HandleMonitorTrimmerClicked;
            }

        }

        /// <summary>
        /// Label and graph changes are posted to the application's synchronization context, while
        /// logging and the alert check run directly on the calling thread.
        /// </summary>
        private void HandleMonitorTrimmerClicked(object sender, ClickEventArgs e)
        {
            var curve = ViewModel.CurrentModel.LaunchSettings;
            var normalizedTrimmer = _monitor.NormalizeTrimmer(e.Trimmer);

            // This offset is the curve index, the same amount GetLaunchState adds
            // to the Trimmer value.
            var stateTrimmer = (int)Trimmer.LAUNCH_STATE + _currentCurveIdx;

            // Let's see if the custom curve selection button has been pressed
            var curveTrimmer = _monitor.NormalizeTrimmer(curve.CurveSelectOtfButton);
            // A None curve-select button would otherwise match clicks that normalize to None, so
            // that case is excluded first.
            if ((curveTrimmer != Trimmer.None) && (curveTrimmer == normalizedTrimmer))
            {
                // This configuration changes the launch curve, so update the page
                Application.SynchronizationContext.Post((_) =>
                {
                    // The position is read inside the posted action, so the curve reflects the
                    // button's state when the UI thread runs it.
                    var curveIdx = _monitor.GetTrimmerPosition(curveTrimmer);
                    SetLaunchCurve(curveIdx);
                }, null);
            }

            // The state trimmer was computed from _currentCurveIdx as it stood at the click,
            // before a curve change posted above can run.
            if (stateTrimmer == (int)normalizedTrimmer)
            {
                SollazaLogger.WriteLine("DLP: Sequencer State = " + GetLaunchStateText());
                
                CheckForAlertTimer();

                Application.SynchronizationContext.Post((_) =>
                {
                    _stateLabel.Text = GetLaunchStateText();
                }, null);
            }
        }

        #endregion

        #region Launch Alert
        /// <summary>
        /// Plays and repeats the alert only while the page is visible and the current curve is
        /// READY; any other state stops the repeat.
        /// </summary>
        private void CheckForAlertTimer()
        {
            if (!_pageVisible)
            {
                return;
            }

            if (GetLaunchState() == LaunchState.READY)
            {
                StartAlertTimer();
                return;
            }

            StopAlertTimer();
        }

        /// <summary>
        /// With alerts turned off it also stops any running timer. Otherwise each call plays once
        /// at once, and a timer is added only if none exists, so repeated READY events never stack
        /// timers.
        /// </summary>
        private void StartAlertTimer()
        {
            if (!ViewModel.CurrentModel.LaunchSettings.AlertEnabled)
            {
                StopAlertTimer();
                return;
            }

            PlayAlert();

            // Any alert type but 'message' repeats - setup a timer if necessary
            if ((ViewModel.CurrentModel.LaunchSettings.AlertNotification != AlertNotificationType.Message) & (_alertTimer == null))
            {
                SollazaLogger.WriteLine("DLP: Starting Alert Timer");
                // System.Timers.Timer repeats by default and raises Elapsed on a thread-pool
                // thread, so the alert replays every 2000 ms until StopAlertTimer runs.
                _alertTimer = new Timer(TimerDuration);
                _alertTimer.Elapsed += AlertTimer_Elapsed;
                _alertTimer.Start();
            }
        }

        private void StopAlertTimer()
        {
            if (_alertTimer != null)
            {
                SollazaLogger.WriteLine("DLP: Stopping Alert Timer");
                // Detaching the handler and clearing the field lets the next StartAlertTimer
                // create a fresh timer.
                _alertTimer.Elapsed -= AlertTimer_Elapsed;
                _alertTimer.Stop();
                _alertTimer = null;
            }
        }

        private void AlertTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            SollazaLogger.WriteLine("DLP: Alert Timer Elapsed");
            PlayAlert();
        }

        /// <summary>
        /// Maps the setting to one alert call: Tone, Vibrate and Both call the matching alert
        /// manager method, Message speaks the launch-control text, and any other value plays
        /// nothing.
        /// </summary>
        private void PlayAlert()
        {
            var alert = ViewModel.CurrentModel.LaunchSettings.AlertNotification;
            switch (alert)
            {
                case AlertNotificationType.Tone:
                    _alertManager.PlayTone(AlertSound.STANDARD_DOUBLE, 1);
                    break;
                case AlertNotificationType.Vibrate:
                    _alertManager.Vibrate(1, 200);
                    break;
                case AlertNotificationType.Both:
                    _alertManager.PlayToneAndVibrate(AlertSound.STANDARD_DOUBLE, 1, 200);
                    break;
                case AlertNotificationType.Message:
                    SollazaLogger.WriteLine("DLP: Playing Message: '" + _alertMsg + "'");
                    _alertManager.PlayVoice(_alertMsg, 1);
                    break;
            }
        }
        #endregion

        #region Adjustment Alerts
        
        /// <summary>
        /// Titles the throttle slider with the model's description of channel 1, the same channel
        /// whose percent the slider shows.
        /// </summary>
        private void UpdateThrottleLabel()
        {
            var enumerator = new FeatureEnumerator(Resources, ViewModel.CurrentModel, false);
            var channel = 1;
            _throttleSlider.Title = enumerator.GetDescription(channel);
        }

        #endregion

        #region Page cycle

        /// <summary>
        /// Raised for any property; only MONITOR_DATA refreshes the slider, and that check runs
        /// inside the posted action on the UI thread.
        /// </summary>
        private void MonitorStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Application.SynchronizationContext.Post((_) =>
            {
                if (e.PropertyName == "MONITOR_DATA")
                {
                    _throttleSlider.CurrentPercent = ViewModel.MonitorStatus.Percent(1, true);
                }
            }, null);
        }

        /// <summary>
        /// Does not call the base version, which would make launch mode unavailable; here it is
        /// made available, and the alert check runs once so a curve already READY alerts at once.
        /// </summary>
        public override void OnPageView()
        {
            _cp?.SetLaunchModeAvailable(true);

            _pageVisible = true;
            CheckForAlertTimer();
        }

        /// <summary>
        /// Reverses OnPageView: launch mode becomes unavailable, visibility is cleared so later
        /// state clicks do not alert, and any repeating alert is stopped.
        /// </summary>
        public override void OnPageHide()
        {
            base.OnPageHide();

            _cp?.SetLaunchModeAvailable(false);

            _pageVisible = false;
            StopAlertTimer();
        }

        #endregion

    }
}
