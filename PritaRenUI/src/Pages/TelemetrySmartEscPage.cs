/*
 * Shows live ESC and smart-battery telemetry on an Android dashboard page, drawn from two sources:
 * the page's own ViewModel.MonitorStatus for ESC readings and battery events, and a
 * DashboardTelemetryViewModel fetched lazily from the IoC container for speed, temperature and
 * flight-pack voltage. OnCreateView inflates the layout, looks up the controls and builds the
 * timers and the capacity table. OnResume subscribes to the change events and repaints every
 * label, and OnPause and OnDestroyView unsubscribe again. Each change handler posts its label
 * updates to the application SynchronizationContext, because views may only be touched on the UI
 * thread. Up to two batteries are mapped onto two indicator slots, and each slot has its own
 * 5-second timer that resets the slot to a no-data look when no fresh battery report arrives in
 * time.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Models.Smart;
using System;
using System.ComponentModel;
using Orientation = Android.Widget.Orientation;
using Timer = System.Timers.Timer;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;

namespace PritaRen.UI.Pages
{
    /// <summary>
    /// Registers the fragment with the Android runtime under the given Java-side name, so the
    /// platform can create it by that name.
    /// </summary>
    [global::Android.Runtime.Register("pritaren.ui.fragments.TelemetrySmartEscPage")]
    public class TelemetrySmartEscPage : DashboardPageBase<TelemetrySmartEscViewModel>
	{
        #region Fields
        /// <summary>
        /// Guard set while OnBatteryUpdate runs, so that a call arriving while one is already in
        /// progress returns at once.
        /// </summary>
        private bool _isInEvent = false;
        /// <summary>
        /// Time without a battery report after which a slot is shown as inhibited; it is used both
        /// when creating the timers and when resetting their Interval.
        /// </summary>
        private const int TimerDuration = 5000; // milliseconds

        /// <summary>
        /// One timer per indicator slot, index 0 and 1, built in InitModule and stopped in
        /// OnDestroyView.
        /// </summary>
        private Timer[] _batteryTimers;
        /// <summary>
        /// Pairs of (minimum percent, drawable id), ordered from 100 down to 0 so that
        /// GetCapacityResource can return the first match.
        /// </summary>
        private Tuple<int, int>[] _capLevelToDrawable;
        /// <summary>
        /// Indexed by battery.Index and holding the indicator slot that battery uses, or -1 if none
        /// is assigned yet; its two entries mean battery.Index must be 0 or 1.
        /// </summary>
        private int[] _battIndexToIndicator;
        /// <summary>
        /// Next free indicator slot; values 0 and 1 are usable, and at 2 any further batteries are
        /// ignored.
        /// </summary>
        private int _batteryToIndicatorIndex = 0;

        /// <summary>
        /// Text colours read from resources in OnCreateView: inhibited for the no-data state,
        /// uninhibited for a live reading.
        /// </summary>
        private Color _batteryInhibitedColor;
        private Color _batteryUninhibitedColor;

        /// <summary>
        /// The fields ending in 1 and 2 come from separate view ids but are filled from the same
        /// sources by the paired Apply methods, so a change to one pair usually needs the matching
        /// change to the other.
        /// </summary>
        private TextView _EscMotorCurrent1;
        private TextView _DisplayedTemp1;
        private TextView _DisplayedSpeed1;
        private LinearLayout[] _batteryLayouts;
        private Element[] _voltElements;
        private ImageView[] _batteryCapacities;

        private TextView _DisplayedSpeed2;
        private TextView _DisplayedFlightPackVoltage;
        private TextView _EscMotorCurrent2;
        private TextView _EscPowerOut;
        private TextView _EscThrottle;
        private TextView _DisplayedTemp2;
        private TextView _EscBecTemp;
        private TextView _EscBecCurrent;
        private TextView _EscBecVolts;

        /// <summary>
        /// Cached by LoadTelemViewModel and null until the container resolves it.
        /// </summary>
        private DashboardTelemetryViewModel _telemViewModel;
        #endregion

        #region Construction
        /// <summary>
        /// Constructor.
        /// </summary>
        public TelemetrySmartEscPage() : base(string.Empty)
        {
        }

        public TelemetrySmartEscPage(string jsonParams) : base(jsonParams)
        {
        }
        #endregion

        #region ViewModels
        /// <summary>
        /// Sets up the ViewModel.
        /// </summary>
        /// <returns>True if the telemetry ViewModel is set.</returns>
        private bool LoadTelemViewModel()
        {
            // Resolution is tried again on every call until it succeeds, and the result is kept
            // afterward.
            if (_telemViewModel is null)
            {
                _telemViewModel = Core.Globals.IoC.Resolve<DashboardTelemetryViewModel>();
            }

            // The Apply methods that need this view model check this result and leave their labels
            // untouched when it is false.
            return _telemViewModel is not null;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Fragment is initially created.
        /// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The base result is discarded; this page builds its own MainView below.
			base.OnCreateView(inflater, container, savedInstanceState);

            _batteryUninhibitedColor = this.GetColor(Activity, _Microsoft.Android.Resource.Designer.Resource.Color.SmartTextNormal);
            _batteryInhibitedColor = this.GetColor(Activity, _Microsoft.Android.Resource.Designer.Resource.Color.SmartTextInhibited);

            // Inflated with no parent view, and the fragment framework attaches the returned view.
            MainView = inflater.Inflate(_Microsoft.Android.Resource.Designer.Resource.Layout.SmartEscModule, null);

			// Must run before InitModule, whose inhibit handlers write to the voltage and capacity
			// controls found here.
			FindControls(MainView);
			InitModule();

			return MainView;
		}

		/// <summary>
		/// Fragment is resumed.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();
			// Subscribes to events and repaints all values, since readings may have changed while
			// the page was paused.
			ResumeModule();
		}

		/// <summary>
		/// Fragment is paused.
		/// </summary>
		public override void OnPause()
		{
			// Unsubscribing before base.OnPause stops the handlers from posting UI updates to a
			// page that is going away.
			PauseModule();
			base.OnPause();
		}

        /// <summary>
        /// Fragment is removed.
        /// </summary>
        public override void OnDestroyView()
		{
			// The events are detached first, then the timer handlers, so that neither a property
			// change nor a timer tick can touch the views after they are destroyed.
			PauseModule();
			_batteryTimers[0].Elapsed -= InhibitBattery1;
			_batteryTimers[0].Stop();
			_batteryTimers[1].Elapsed -= InhibitBattery2;
			_batteryTimers[1].Stop();
			base.OnDestroyView();
		}
		#endregion

		#region Controls
		/// <summary>
		/// Finds all of the UI controls.
		/// </summary>
		protected void FindControls(View view)
		{
            // This is an int resource id, and it is passed to TextView.SetText(int) below.
            int speedName = UnitsStringService.GetSpeedAbbreviation();

            _EscMotorCurrent1 = view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.EscMotorCurrent1);
            _DisplayedTemp1 = view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.DisplayedTemp1);
            _DisplayedSpeed1 = view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.DisplayedSpeed1);

            // The null-conditional call lets the layout leave out the rpmName label.
            view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.rpmName)?.SetText(speedName);

            // Setup battery layout
            _batteryLayouts = new[]
            {
                view.FindViewById<LinearLayout>(_Microsoft.Android.Resource.Designer.Resource.Id.battery1Layout),
                view.FindViewById<LinearLayout>(_Microsoft.Android.Resource.Designer.Resource.Id.battery2Layout)
            };

            // Image views for the capacity icons, one per indicator slot, in the same slot order
            // as _batteryLayouts.
            _batteryCapacities = new[]
            {
                view.FindViewById<ImageView>(_Microsoft.Android.Resource.Designer.Resource.Id.capacityLevel1),
                view.FindViewById<ImageView>(_Microsoft.Android.Resource.Designer.Resource.Id.capacityLevel2)
            };

            // Each Element gets only Icon and Value; its Name stays null, so SetTextColor here
            // recolours only the value text.
            _voltElements = new Element[]
            {
                new Element()
                {
                    Icon=view.FindViewById<ImageView>(_Microsoft.Android.Resource.Designer.Resource.Id.voltageIcon1),
                    Value=view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.voltageLabel1)
                },
                new Element()
                {
                    Icon=view.FindViewById<ImageView>(_Microsoft.Android.Resource.Designer.Resource.Id.voltageIcon2),
                    Value=view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.voltageLabel2)
                }
            };

            // The label is optional in the layout, and when present it gets the localized RPM
            // string followed by a colon.
            TextView _lblRPM = view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.lblRPM);
            if (_lblRPM is not null)
            {
                string rpmStr = Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_RPM);
                _lblRPM.Text = rpmStr + ":";
            }

            _DisplayedSpeed2 = view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.DisplayedSpeed2);
            _DisplayedFlightPackVoltage = view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.DisplayedFlightPackVoltage);
            _EscMotorCurrent2 = view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.EscMotorCurrent2);
            _EscPowerOut = view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.EscPowerOut);
            _EscThrottle = view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.EscThrottle);
            _DisplayedTemp2 = view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.DisplayedTemp2);
            _EscBecTemp = view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.EscBecTemp);
            _EscBecCurrent = view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.EscBecCurrent);
            _EscBecVolts = view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.EscBecVolts);
		}
        #endregion

        #region Module Functions
        /// <summary>
        /// Sets up the module.
        /// </summary>
		public void InitModule()
		{
			// Both batteries start unassigned, so the first battery reported takes slot 0 and the
			// next one takes slot 1.
			_battIndexToIndicator = new[] { -1, -1 };
			_batteryToIndicatorIndex = 0;

            // Timers are created disabled, and OnBatteryUpdate starts one only after the first
            // valid report for its slot.
            _batteryTimers = new Timer[2];
            _batteryTimers[0] = new Timer(TelemetrySmartEscPage.TimerDuration);
            _batteryTimers[0].Elapsed += InhibitBattery1;
            _batteryTimers[0].Enabled = false;
            _batteryTimers[1] = new Timer(TelemetrySmartEscPage.TimerDuration);
            _batteryTimers[1].Elapsed += InhibitBattery2;
            _batteryTimers[1].Enabled = false;

            // Thresholds step by 10, so the table has eleven entries; the order must stay
            // descending for the first-match lookup to work.
            _capLevelToDrawable = new[]
            {
                new Tuple<int,int>(100, _Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_100),
                new Tuple<int,int>( 90, _Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_90),
                new Tuple<int,int>( 80, _Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_80),
                new Tuple<int,int>( 70, _Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_70),
                new Tuple<int,int>( 60, _Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_60),
                new Tuple<int,int>( 50, _Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_50),
                new Tuple<int,int>( 40, _Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_40),
                new Tuple<int,int>( 30, _Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_30),
                new Tuple<int,int>( 20, _Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_20),
                new Tuple<int,int>( 10, _Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_10),
                new Tuple<int,int>(  0, _Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_0)
            };

            // Called directly with null arguments to draw the initial no-data state: slot 0
            // visible but greyed, and slot 1 hidden.
            InhibitBattery1(null, null);
            InhibitBattery2(null, null);
        }

        /// <summary>
        /// Resumes the module.
        /// </summary>
		public void ResumeModule()
		{
            // Tries again to resolve the telemetry view model in case it could not be resolved
            // earlier.
            LoadTelemViewModel();

            // Add event handlers
            if (_telemViewModel is not null)
            {
                // Removing the handler before adding it keeps a single subscription when the page
                // is resumed more than once.
                _telemViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                _telemViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }

            ViewModel.MonitorStatus.BatteryPropertyChanged -= OnBatteryUpdate;
            ViewModel.MonitorStatus.BatteryPropertyChanged += OnBatteryUpdate;

            ViewModel.MonitorStatus.PropertyChanged -= MonitorStatus_PropertyChanged;
            ViewModel.MonitorStatus.PropertyChanged += MonitorStatus_PropertyChanged;

            // Update screen
            ApplyESCCurrent1();
            // Repaints every label from current values so the screen does not wait for the next
            // change event.
            ApplyTemperatureValues1();
            ApplySpeedValues1();

            ApplyESCValues();
            ApplySpeedValues2();
            ApplyFlightPackValues();
            ApplyTemperatureValues2();
        }

        /// <summary>
        /// Pauses the module.
        /// </summary>
		public void PauseModule()
		{
            // Unsubscribing a handler that is not attached has no effect, so this is harmless when
            // it is called both from OnPause and from OnDestroyView.
            ViewModel.MonitorStatus.PropertyChanged -= MonitorStatus_PropertyChanged;
		    ViewModel.MonitorStatus.BatteryPropertyChanged -= OnBatteryUpdate;

            if (_telemViewModel is not null)
            {
                _telemViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
        }
		#endregion

        #region Private Functions
        /// <summary>
        /// Event callback for when the battery values updates.
        /// </summary>
        private void OnBatteryUpdate(object sender, PropertyChangedEventArgs args)
        {
            // I don't know why this event fires multiple times for each update and why it
            // sometimes sends Voltage properties mixed within a batch of properties, but it
            // does so this prevents running the code multiple times per actual update.
            if(_isInEvent)
            {
                // Drops the duplicate call.
                return;
            }

            _isInEvent = true;

            // The event sender is expected to be the SmartBattery that changed; its Index selects
            // the entry in _battIndexToIndicator.
            var battery = sender as SmartBattery;

            // Reports whose Cycles value is not yet valid are ignored, and nothing is drawn or
            // timed for them.
            if (battery.Cycles.IsValid)
            {
                // Slot assignment and drawing run later on the UI thread, where every access to
                // the slot map and counter takes place, so these are not touched from two threads.
                Android.App.Application.SynchronizationContext.Post(_ =>
                {
                    bool successful = true;
                    int idx = 0;

                    // Setup this Battery
                    if (_battIndexToIndicator[battery.Index] == -1)
                    {
                        // A battery seen after both slots are taken is left unassigned, so it is
                        // checked again on each report but never drawn.
                        if (_batteryToIndicatorIndex >= 2)
                        {
                            // We have already shown two batteries, skip this one
                            successful = false;
                        }
                        else
                        {
                            // We haven't shown two batteries yet
                            idx = _batteryToIndicatorIndex;

                            // Set the indicator to use
                            _battIndexToIndicator[battery.Index] = idx;

                            // Update the next indicator to use
                            _batteryToIndicatorIndex++;

                            // Slot 0 is always visible already, since InhibitBattery1 keeps it
                            // shown, but slot 1 starts hidden and has to be revealed.
                            if (idx == 1)
                            {
                                SetBatteryVisibility(idx, ViewStates.Visible);
                            }
                        }
                    }
                    else
                    {
                        // A known battery reuses its slot; slot 1 may have been hidden by
                        // InhibitBattery2 after a timeout, so it is shown again.
                        idx = _battIndexToIndicator[battery.Index];

                        if (_batteryLayouts[idx].Visibility == ViewStates.Gone)
                        {
                            SetBatteryVisibility(idx, ViewStates.Visible);
                        }
                    }

                    if (successful)
                    {
                        // A fresh report switches the slot from the inhibited look back to the
                        // live look.
                        _voltElements[idx].SetImage(_Microsoft.Android.Resource.Designer.Resource.Drawable.smart_voltage_uninhibited);
                        _voltElements[idx].SetTextColor(_batteryUninhibitedColor);

                        // Uses the percentage icon when capacity is valid and the uninhibited
                        // no-data icon otherwise.
                        _batteryCapacities[idx].SetImageResource(((battery.CapacityLevel.IsValid) ? GetCapacityResource(battery.CapacityLevel.Value) : _Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_no_data_unhibited));

                        double voltage = battery.Voltage.Value;
                        int capLevel = battery.CapacityLevel.Value;
                        // For example, 22.2 volts at 85 percent shows "22.20 V (85%)", and an
                        // invalid voltage shows "--- V".
                        _voltElements[idx].SetValue((battery.Voltage.IsValid ? $"{voltage.ToString("0.00")} V ({capLevel}%)" : "--- V"));

                        // Kick off reset timer
                        _batteryTimers[idx].Stop();
                        // Stopping and then starting restarts the 5000 ms countdown, so the slot
                        // is inhibited only after 5 seconds with no valid report.
                        _batteryTimers[idx].Start();
                    }
                }, null);
            }

            // Cleared as soon as the UI work is queued, not after it runs.
            _isInEvent = false;
        }

        /// <summary>
        /// Updates a battery's visibility.
        /// </summary>
        private void SetBatteryVisibility(int idx, ViewStates state)
        {
            // Only slots 0 and 1 exist, and any other index is ignored.
            if ((idx < 0) || (idx >= 2))
            {
                return;
            }

            _batteryLayouts[idx].Visibility = state;
        }

        /// <summary>
        /// Inhibits battery 1's display.
        /// </summary>
        private void InhibitBattery1(Object source, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer repeats by default, so after a timeout this handler fires again
            // every 5000 ms until the next report restarts the timer.
            _batteryTimers[0].Interval = TelemetrySmartEscPage.TimerDuration;

            // Elapsed runs on a thread-pool thread, so the view changes are posted to the UI
            // thread.
            Android.App.Application.SynchronizationContext.Post(_ =>
            {
                // Slot 0 stays on screen with a greyed "--- V", so the page always shows at least
                // one battery indicator.
                SetBatteryVisibility(0, ViewStates.Visible);
                _voltElements[0].SetValue("--- V");
                _voltElements[0].SetTextColor(_batteryInhibitedColor);
                _voltElements[0].SetImage(_Microsoft.Android.Resource.Designer.Resource.Drawable.smart_voltage_inhibited);
                _batteryCapacities[0].SetImageResource(_Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_no_data_inhibited);
            }, null);
        }

        /// <summary>
        /// Inhibits battery 2's display.
        /// </summary>
        private void InhibitBattery2(Object source, System.Timers.ElapsedEventArgs e)
        {
            _batteryTimers[1].Interval = TelemetrySmartEscPage.TimerDuration;

            Android.App.Application.SynchronizationContext.Post(_ =>
            {
                // Unlike slot 0, slot 1 is hidden on timeout and comes back on its battery's next
                // valid report.
                SetBatteryVisibility(1, ViewStates.Gone);
                _voltElements[1].SetValue("--- V");
                _voltElements[1].SetTextColor(_batteryInhibitedColor);
                _voltElements[1].SetImage(_Microsoft.Android.Resource.Designer.Resource.Drawable.smart_voltage_inhibited);
                _batteryCapacities[1].SetImageResource(_Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_no_data_inhibited);
            }, null);
        }

        /// <summary>
        /// Gets the resource ID for a capacity level.
        /// </summary>
        private int GetCapacityResource(int level)
        {
            // Returns the first entry whose threshold the level reaches; for example, 85 fails
            // against 100 and 90, then matches 80 and gives battery_capacity_80, and any level of
            // 100 or more gives the 100 icon.
            for (int idx = 0; idx < _capLevelToDrawable.Length; idx++)
            {
                if (level >= _capLevelToDrawable[idx].Item1)
                {
                    return _capLevelToDrawable[idx].Item2;
                }
            }

            // Reached only for levels below 0, which fall through to the no-data icon.
            return _Microsoft.Android.Resource.Designer.Resource.Drawable.battery_capacity_no_data_unhibited;
        }

        #region Monitor / Telemetry
        /// <summary>
        /// Monitors telemetry changes.
        /// </summary>
        private void MonitorStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matches by substring, so any property name that contains one of these words,
            // including a longer or nested name, triggers a refresh.
            if (e.PropertyName.Contains("EscMotorCurrent") ||
                e.PropertyName.Contains("EscPowerOut") ||
                e.PropertyName.Contains("EscThrottle") ||
                e.PropertyName.Contains("EscBecTemp") ||
                e.PropertyName.Contains("EscBecCurrent") ||
                e.PropertyName.Contains("EscBecVolts"))
            {
                // Both ESC refreshers run because the motor current appears in two labels; the
                // event may come from a non-UI thread, so the work is posted.
                Android.App.Application.SynchronizationContext.Post(_ =>
                {
                    ApplyESCCurrent1();
                    ApplyESCValues();
                }, null);

                // The return ends the handler after a match; nothing else in it handles other
                // property names.
                return;
            }
        }

        /// <summary>
        /// Monitors ViewModel changes.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Groups are checked in order and only the first matching group repaints; names are
            // matched by substring, as in MonitorStatus_PropertyChanged.
            if (e.PropertyName.Contains("DisplayedTemp") ||
                e.PropertyName.Contains("DisplayedMinTemp") ||
                e.PropertyName.Contains("DisplayedMaxTemp") ||
                e.PropertyName.Contains("TemperatureSettings") ||
                e.PropertyName.Contains("AlertSettings.Temperature"))
            {
                // Both temperature labels show the same DisplayedTemp value, so they are updated
                // together.
                Android.App.Application.SynchronizationContext.Post(_ =>
                {
                    ApplyTemperatureValues1();
                    ApplyTemperatureValues2();
                }, null);

                return;
            }

            // Both speed labels are refreshed together.
            if (e.PropertyName.Contains("DisplayedRPM") ||
                e.PropertyName.Contains("DisplayedSpeed") ||
                e.PropertyName.Contains("DisplayedMinSpeed") ||
                e.PropertyName.Contains("DisplayedMaxSpeed") ||
                e.PropertyName.Contains("RpmSettings") ||
                e.PropertyName.Contains("AlertSettings.Rpm"))
            {
                // The "RpmSettings" match covers settings changes such as ShowRpmAsSpeed, which
                // alter the format in ApplySpeedValues1.
                Android.App.Application.SynchronizationContext.Post(_ =>
                {
                    ApplySpeedValues1();
                    ApplySpeedValues2();
                }, null);

                return;
            }

            // Only one label shows flight-pack voltage, so this group has a single refresher.
            if (e.PropertyName.Contains("DisplayedFlightPackVoltage") ||
                e.PropertyName.Contains("DisplayedMinFlightPackVoltage") ||
                e.PropertyName.Contains("DisplayedMaxFlightPackVoltage") ||
                e.PropertyName.Contains("FlightPackVoltageSettings") ||
                e.PropertyName.Contains("AlertSettings.FlightPackVoltage"))
            {
                // Posted to the UI thread like the other groups.
                Android.App.Application.SynchronizationContext.Post(_ =>
                {
                    ApplyFlightPackValues();
                }, null);

                return;
            }
        }

        /// <summary>
        /// Sets the ESC current.
        /// </summary>
        private void ApplyESCCurrent1()
        {
            // The N1 format keeps one decimal with culture-specific grouping, so 12.34 shows
            // "12.3A"; an invalid reading shows "---A".
            var text = ViewModel.MonitorStatus.EscMotorCurrent.IsValid ? $"{ViewModel.MonitorStatus.EscMotorCurrent.Value:N1}A" : $"---A";
            _EscMotorCurrent1.Text = text;
        }

        /// <summary>
        /// Sets the RPM/Speed values.
        /// </summary>
        private void ApplySpeedValues1()
        {
            // Leaves the label as it is when the telemetry view model cannot be resolved.
            if (!LoadTelemViewModel())
            {
                return;
            }

            // The value shows two decimals when ShowRpmAsSpeed is set and none otherwise, so
            // 12.345 becomes "12.35" or "12".
            var text = _telemViewModel.DisplayedSpeedIsValid ? (_telemViewModel.ShowRpmAsSpeed ? $"{_telemViewModel.DisplayedSpeed:N2}" : $"{_telemViewModel.DisplayedSpeed:N0}") : "---";
            _DisplayedSpeed1.Text = text;
        }

        /// <summary>
        /// Sets the temperature values.
        /// </summary>
        private void ApplyTemperatureValues1()
        {
            if (!LoadTelemViewModel())
            {
                return;
            }

            // With N0, 37.6 rounds to "38°".
            var text = _telemViewModel.DisplayedTempIsValid ? $"{_telemViewModel.DisplayedTemp:N0}°" : "---°";
            _DisplayedTemp1.Text = text;
        }

        /// <summary>
        /// Sets the ESC values.
        /// </summary>
        private void ApplyESCValues()
        {
            // Writes the same motor current as ApplyESCCurrent1, but to the second current label.
            var text = ViewModel.MonitorStatus.EscMotorCurrent.IsValid ? $"{ViewModel.MonitorStatus.EscMotorCurrent.Value:N1}A" : $"---A";
            _EscMotorCurrent2.Text = text;

            // Power out and throttle are shown as whole percentages, BEC current as whole amps,
            // and BEC volts with one decimal.
            text = ViewModel.MonitorStatus.EscPowerOut.IsValid ? $"{ViewModel.MonitorStatus.EscPowerOut.Value:N0}%" : "---%";
            _EscPowerOut.Text = text;

            text = ViewModel.MonitorStatus.EscThrottle.IsValid ? $"{ViewModel.MonitorStatus.EscThrottle.Value:N0}%" : "---%";
            _EscThrottle.Text = text;

            text = ViewModel.MonitorStatus.EscBecTemp.IsValid ? $"{ViewModel.MonitorStatus.EscBecTemp.Value:N0}°" : "---°";
            _EscBecTemp.Text = text;

            text = ViewModel.MonitorStatus.EscBecCurrent.IsValid ? $"{ViewModel.MonitorStatus.EscBecCurrent.Value:N0}A" : "---A";
            _EscBecCurrent.Text = text;

            text = ViewModel.MonitorStatus.EscBecVolts.IsValid ? $"{ViewModel.MonitorStatus.EscBecVolts.Value:N1}V" : "---V";
            _EscBecVolts.Text = text;
        }

        /// <summary>
        /// Sets the speed values.
        /// </summary>
        private void ApplySpeedValues2()
        {
            if (!LoadTelemViewModel())
            {
                return;
            }

            // Shows DisplayedRPM as a whole number but takes validity from DisplayedSpeedIsValid,
            // so it shows "---" whenever the speed is invalid.
            var text = _telemViewModel.DisplayedSpeedIsValid ? $"{_telemViewModel.DisplayedRPM:N0}" : "---";
            _DisplayedSpeed2.Text = text;
        }

        /// <summary>
        /// Sets the temperature values.
        /// </summary>
        private void ApplyTemperatureValues2()
        {
            if (!LoadTelemViewModel())
            {
                return;
            }

            // Same text as ApplyTemperatureValues1, written to the second temperature label.
            var text = _telemViewModel.DisplayedTempIsValid ? $"{_telemViewModel.DisplayedTemp:N0}°" : "---°";
            _DisplayedTemp2.Text = text;
        }

        /// <summary>
        /// Sets the flight pack voltage.
        /// </summary>
        private void ApplyFlightPackValues()
        {
            if (!LoadTelemViewModel())
            {
                return;
            }

            // One decimal, so 22.24 shows "22.2V".
            var text = _telemViewModel.DisplayedFlightPackVoltageIsValid ? $"{_telemViewModel.DisplayedFlightPackVoltage:N1}V" : "---V";
            _DisplayedFlightPackVoltage.Text = text;
        }
        #endregion

        #endregion

        #region Elements
        /// <summary>
        /// Models the voltage elements.
        /// </summary>
        private class Element
        {
            /// <summary>
            /// Icon assigned to the element.
            /// </summary>
            public ImageView Icon;

            /// <summary>
            /// Element name.
            /// </summary>
            public TextView Name;

            /// <summary>
            /// Element value.
            /// </summary>
            public TextView Value;

            /// <summary>
            /// Constructor.
            /// </summary>
            public Element()
            {
                // All three views start null, which is why every setter below checks for null
                // before use.
                this.Icon = null;
                this.Name = null;
                this.Value = null;
            }

            /// <summary>
            /// Sets the image.
            /// </summary>
            public void SetImage(int id)
            {
                // Does nothing when no icon view was found in the layout.
                this.Icon?.SetImageResource(id);
            }

            /// <summary>
            /// Sets the value.
            /// </summary>
            public void SetValue(string value)
            {
                // A missing value view makes the call do nothing rather than throw.
                if(this.Value is not null)
                {
                    this.Value.Text = value;
                }
            }

            /// <summary>
            /// Sets the name.
            /// </summary>
            public void SetName(string value)
            {
                if (this.Name is not null)
                {
                    this.Name.Text = value;
                }
            }

            /// <summary>
            /// Sets the text color.
            /// </summary>
            public void SetTextColor(Color color)
            {
                // Recolours whichever of the name and value views exist.
                this.Name?.SetTextColor(color);
                this.Value?.SetTextColor(color);
            }
        }
        #endregion
    }
}
