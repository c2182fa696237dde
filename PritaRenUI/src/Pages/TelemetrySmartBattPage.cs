/*
 * Shows live telemetry for up to two smart battery packs in an Android fragment: six stat labels
 * and eight cell voltages per pack. OnCreateView inflates the layout, FindControls caches the
 * views into arrays indexed by indicator slot 0 or 1, and InitModule builds the timers and writes
 * placeholder text everywhere. OnResume subscribes to the view model's BatteryPropertyChanged
 * event, and OnPause and OnDestroyView unsubscribe. Each update is posted to the UI thread, where
 * a battery's Index is bound to the next free slot on first sight. The labels for the sensor type
 * that changed are refreshed, and that slot's five-second timer restarts; when a timer elapses,
 * InhibitBattery1 or InhibitBattery2 sets that slot's visibility.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Models.Smart;
using PritaRen.Core.ViewModels;
using System.ComponentModel;
using System.Timers;
using _Microsoft.Android.Resource.Designer;
using Fragment = AndroidX.Fragment.App.Fragment;
using VerifiableField = PritaRen.Core.Models.Smart.VerifiableField<double>;

namespace PritaRen.UI.Pages
{
	[Register("pritaren.ui.fragments.TelemetrySmartBattPage")]
    public class TelemetrySmartBattPage : DashboardPageBase<TelemetrySmartBattViewModel>
    {
        #region Class variables

        /// <summary>
        /// Period in milliseconds of both slot timers; each Inhibit handler also writes it back to
        /// Interval when it fires.
        /// </summary>
        private const int TimerDuration = 5000;
        /// <summary>
        /// One timer per indicator slot, indexed by slot rather than by SmartBattery.Index; created
        /// disabled in InitModule and restarted by OnBatteryUpdate.
        /// </summary>
        private System.Timers.Timer[] _batteryTimers;
        /// <summary>
        /// Maps a battery's Index to its indicator slot, with -1 meaning not yet assigned; it has
        /// two entries and is indexed directly by SmartBattery.Index.
        /// </summary>
        private int[] _battIndexToIndicator;
        /// <summary>
        /// Count of indicators already assigned, from 0 to 2. It is reset whenever the view is
        /// built.
        /// </summary>
        private int _batteryToIndicatorIndex;
        /// <summary>
        /// Re-entrancy flag for OnBatteryUpdate; it is set only around the check and the Post call,
        /// not around the posted UI work.
        /// </summary>
        private bool _isInEvent = false;

        // Labels
        private string _invalid;
        /// <summary>
        /// Unit suffixes appended to a formatted value or to the placeholder, e.g. "3.85" + " V"
        /// gives "3.85 V".
        /// </summary>
        private string _unitVolt;
        private string _unitTemp;
        private string _unitCapacity;
        private string _unitCurrent;

        //Individual battery stats
        TextView[] _batteryDetails_1;
        /// <summary>
        /// Both detail arrays hold the same six views as the per-stat arrays below, grouped by pack
        /// so SetBatteryVisibility can show or hide a whole pack in one loop.
        /// </summary>
        TextView[] _batteryDetails_2;
        /// <summary>
        /// Per-stat arrays indexed by indicator slot; OnBatteryUpdate writes through these, not
        /// through the detail arrays.
        /// </summary>
        TextView[] _voltLabel;
        TextView[] _tempLabel;
        TextView[] _capUsedLabel;
        TextView[] _currentLabel;
        TextView[] _imbalanceLabel;
        TextView[] _cyclesLabel;

        //Cells voltages
        LinearLayout[] _batteryCellsLayouts;
		/// <summary>
		/// Cells shown per pack and the second dimension of _cellVolts; cell voltages past this
		/// index are not displayed.
		/// </summary>
		const int _maxCellCount = 8;
		/// <summary>
		/// Grid indexed [slot, cell]; slot 0 uses the A views and slot 1 the B views.
		/// </summary>
		CellViewCollection[,] _cellVolts;

		/// <summary>
		/// White for cells inside the pack's CellCount, light grey otherwise; both are read by
		/// MakeCell, so they must be set before any cell is built.
		/// </summary>
		Android.Graphics.Color _activeColor;
		Android.Graphics.Color _inactiveColor;

		#endregion

		#region Init methods

		public TelemetrySmartBattPage() : base(string.Empty) { }
		public TelemetrySmartBattPage(string jsonParams) : base(jsonParams) { }

        /// <summary>
        /// Order matters: FindControls must fill the view arrays before InitModule writes
        /// placeholders into them, and InitModule must run before OnDestroyView, which dereferences
        /// the timers.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = inflater.Inflate(Resource.Layout.SmartBatteryModule, null);
            FindControls(MainView);
            InitModule();

			return MainView;
        }

        public override void OnResume()
        {
            base.OnResume();
            ResumeModule();
        }

        public override void OnPause()
        {
            // Unsubscribes before the base pause so no further updates are posted while the page
            // is paused.
            PauseModule();
            base.OnPause();
        }

        public override void OnDestroyView()
        {
            // Detaches the elapse handlers before stopping each timer, so a later elapse no longer
            // calls InhibitBattery1 or InhibitBattery2 against the discarded views.
            PauseModule();
            _batteryTimers[0].Elapsed -= InhibitBattery1;
            _batteryTimers[0].Stop();
            _batteryTimers[1].Elapsed -= InhibitBattery2;
            _batteryTimers[1].Stop();
			base.OnDestroyView();
        }

		protected void FindControls(View view)
		{
			_batteryDetails_1 = new TextView[]
			{
				view.FindViewById<TextView>(Resource.Id.voltLabel1),
				view.FindViewById<TextView>(Resource.Id.tempLabel1),
				view.FindViewById<TextView>(Resource.Id.capUsedLabel1),
				view.FindViewById<TextView>(Resource.Id.currentLabel1),
				view.FindViewById<TextView>(Resource.Id.imbalanceLabel1),
				view.FindViewById<TextView>(Resource.Id.cyclesLabel1)
			};
			_batteryDetails_2 = new TextView[]
			{
				view.FindViewById<TextView>(Resource.Id.voltLabel2),
				view.FindViewById<TextView>(Resource.Id.tempLabel2),
				view.FindViewById<TextView>(Resource.Id.capUsedLabel2),
				view.FindViewById<TextView>(Resource.Id.currentLabel2),
				view.FindViewById<TextView>(Resource.Id.imbalanceLabel2),
				view.FindViewById<TextView>(Resource.Id.cyclesLabel2)
			};

			_voltLabel = new TextView[2];
			_tempLabel = new TextView[2];
			_capUsedLabel = new TextView[2];
			_currentLabel = new TextView[2];
			_imbalanceLabel = new TextView[2];
			_cyclesLabel = new TextView[2];

			_voltLabel[0] = view.FindViewById<TextView>(Resource.Id.voltLabel1);
			_tempLabel[0] = view.FindViewById<TextView>(Resource.Id.tempLabel1);
			_capUsedLabel[0] = view.FindViewById<TextView>(Resource.Id.capUsedLabel1);
			_currentLabel[0] = view.FindViewById<TextView>(Resource.Id.currentLabel1);
			_imbalanceLabel[0] = view.FindViewById<TextView>(Resource.Id.imbalanceLabel1);
			_cyclesLabel[0] = view.FindViewById<TextView>(Resource.Id.cyclesLabel1);
			_voltLabel[1] = view.FindViewById<TextView>(Resource.Id.voltLabel2);
			_tempLabel[1] = view.FindViewById<TextView>(Resource.Id.tempLabel2);
			_capUsedLabel[1] = view.FindViewById<TextView>(Resource.Id.capUsedLabel2);
			_currentLabel[1] = view.FindViewById<TextView>(Resource.Id.currentLabel2);
			_imbalanceLabel[1] = view.FindViewById<TextView>(Resource.Id.imbalanceLabel2);
			_cyclesLabel[1] = view.FindViewById<TextView>(Resource.Id.cyclesLabel2);

			// The colors are read here, ahead of the MakeCell calls below, because each
			// CellViewCollection stores them and colors its views as soon as it is constructed.
			_activeColor = GetColor(Activity, Resource.Color.White);
			_inactiveColor = GetColor(Activity, Resource.Color.LightGrey);
			_batteryCellsLayouts = new LinearLayout[]
			{
				view.FindViewById<LinearLayout>(Resource.Id.battery1CellsLayout),
				view.FindViewById<LinearLayout>(Resource.Id.battery2CellsLayout),
			};

			// Every one of the 16 entries is filled, since InitModule calls SetValue on each cell
			// without a null check.
			_cellVolts = new CellViewCollection[2, _maxCellCount];
			_cellVolts[0, 0] = MakeCell(view, Resource.Id.cellTitleA1, Resource.Id.cellValueA1);
			_cellVolts[0, 1] = MakeCell(view, Resource.Id.cellTitleA2, Resource.Id.cellValueA2);
			_cellVolts[0, 2] = MakeCell(view, Resource.Id.cellTitleA3, Resource.Id.cellValueA3);
			_cellVolts[0, 3] = MakeCell(view, Resource.Id.cellTitleA4, Resource.Id.cellValueA4);
			_cellVolts[0, 4] = MakeCell(view, Resource.Id.cellTitleA5, Resource.Id.cellValueA5);
			_cellVolts[0, 5] = MakeCell(view, Resource.Id.cellTitleA6, Resource.Id.cellValueA6);
			_cellVolts[0, 6] = MakeCell(view, Resource.Id.cellTitleA7, Resource.Id.cellValueA7);
			_cellVolts[0, 7] = MakeCell(view, Resource.Id.cellTitleA8, Resource.Id.cellValueA8);

			_cellVolts[1, 0] = MakeCell(view, Resource.Id.cellTitleB1, Resource.Id.cellValueB1);
			_cellVolts[1, 1] = MakeCell(view, Resource.Id.cellTitleB2, Resource.Id.cellValueB2);
			_cellVolts[1, 2] = MakeCell(view, Resource.Id.cellTitleB3, Resource.Id.cellValueB3);
			_cellVolts[1, 3] = MakeCell(view, Resource.Id.cellTitleB4, Resource.Id.cellValueB4);
			_cellVolts[1, 4] = MakeCell(view, Resource.Id.cellTitleB5, Resource.Id.cellValueB5);
			_cellVolts[1, 5] = MakeCell(view, Resource.Id.cellTitleB6, Resource.Id.cellValueB6);
			_cellVolts[1, 6] = MakeCell(view, Resource.Id.cellTitleB7, Resource.Id.cellValueB7);
			_cellVolts[1, 7] = MakeCell(view, Resource.Id.cellTitleB8, Resource.Id.cellValueB8);
		}

		/// <summary>
		/// Resets the slot mapping and counter, so a rebuilt view assigns slots afresh starting at
		/// 0.
		/// </summary>
		public void InitModule()
        {
            _battIndexToIndicator = new int[] { -1, -1 };
            _batteryToIndicatorIndex = 0;
            _batteryTimers = new System.Timers.Timer[2];
			// Timers start disabled and run only once OnBatteryUpdate calls Start.
			_batteryTimers[0] = new System.Timers.Timer(TimerDuration);
			_batteryTimers[0].Elapsed += InhibitBattery1;
			_batteryTimers[0].Enabled = false;
			_batteryTimers[1] = new System.Timers.Timer(TimerDuration);
			_batteryTimers[1].Elapsed += InhibitBattery2;
			_batteryTimers[1].Enabled = false;
			// Calling the handlers directly with null arguments sets the initial state: pack 1
			// visible and pack 2 gone until a second battery takes slot 1. Each call posts its
			// change, so it lands after InitModule returns.
			InhibitBattery1(null, null);
			InhibitBattery2(null, null);

			_invalid = "---";
            _unitVolt = " V";
            _unitTemp = " °";
            _unitCapacity = " mAh";
            _unitCurrent = " A";

            _voltLabel[0].Text = _invalid + _unitVolt;
            _tempLabel[0].Text = _invalid + _unitTemp;
            _capUsedLabel[0].Text = _invalid + _unitCapacity;
            _currentLabel[0].Text = _invalid + _unitCurrent;
            _imbalanceLabel[0].Text = _invalid + _unitVolt;
            _cyclesLabel[0].Text = _invalid;

			_voltLabel[1].Text = _invalid + _unitVolt;
			_tempLabel[1].Text = _invalid + _unitTemp;
			_capUsedLabel[1].Text = _invalid + _unitCapacity;
			_currentLabel[1].Text = _invalid + _unitCurrent;
			_imbalanceLabel[1].Text = _invalid + _unitVolt;
			_cyclesLabel[1].Text = _invalid;

			// GetLength(0) is 2 packs and GetLength(1) is 8 cells; the argument-less SetValue
			// writes "--- V".
			for (int b = 0; b < _cellVolts.GetLength(0); b++)
			{
				for (int c = 0; c < _cellVolts.GetLength(1); c++)
				{
					_cellVolts[b, c].SetValue();
				}
			}
		}

        public void ResumeModule()
        {
			// Update the event registering to make sure we don't have event subscriber duplicates
			ViewModel.MonitorStatus.BatteryPropertyChanged -= OnBatteryUpdate;
			ViewModel.MonitorStatus.BatteryPropertyChanged += OnBatteryUpdate;
		}

        public void PauseModule()
        {
			// Make sure we don't have any event subscriber duplicates
			ViewModel.MonitorStatus.BatteryPropertyChanged -= OnBatteryUpdate;
		}

		#endregion

		#region Fragment event handler

		/// <summary>
		/// The cast SmartBattery is captured by the posted lambda, which runs later on the UI
		/// thread, so _isInEvent may already be cleared when the UI work happens.
		/// </summary>
		private void OnBatteryUpdate(object sender, PropertyChangedEventArgs args)
        {
            // this is being called by a different thread, so we need to make sure we lock down
            if (_isInEvent)
            {
                return;
            }

            _isInEvent = true;
            SmartBattery battery = sender as SmartBattery;

            // Minimally, battery should have a valid cycleCount field before we update the UI
            if (battery.Cycles.IsValid)
            {
                // Posts to the UI synchronization context because the TextViews may only be
                // changed on the UI thread.
                Application.SynchronizationContext.Post(_ =>
                {
                    bool startsNewBatteryTimer = true;
                    int batteryNumber = 0;

                    // Check if this is a new battery being discovered ...
                    if (_battIndexToIndicator[battery.Index] == -1)
                    {
                        // We've already found our two battery packs
                        if (_batteryToIndicatorIndex >= 2)
                        {
                            startsNewBatteryTimer = false;
                        }
                        else
                        {
                            batteryNumber = _batteryToIndicatorIndex;
                            _battIndexToIndicator[battery.Index] = batteryNumber;
                            ++_batteryToIndicatorIndex;

                            // Make sure we show the second battery indicator
                            if (batteryNumber == 1)
                            {
                                SetBatteryVisibility(batteryNumber, ViewStates.Visible);
                            }
                        }
                    }
                    else
                    {
                        batteryNumber = _battIndexToIndicator[battery.Index];

                        // Reset our visibility if for some reason we timed out
                        if (_batteryCellsLayouts[batteryNumber].Visibility == ViewStates.Gone)
                        {
                            SetBatteryVisibility(batteryNumber, ViewStates.Visible);
                        }
                    }

                    // First we got our battery, so we can start our timer
                    if (startsNewBatteryTimer)
                    {
                        // Stop followed by Start resets the countdown to the full 5000 ms.
                        _batteryTimers[batteryNumber].Stop();
                        _batteryTimers[batteryNumber].Start();
                    }

                    int batteryIndex = batteryNumber;
                    // Only the labels belonging to LatestType are refreshed; the others keep their
                    // last text. Temperature is written for both VoltsTemp and MahCurrent.
                    if (battery.LatestType == SmartBatterySensorType.VoltsTemp)
                    {
                        // "0.00" rounds to two decimals, e.g. 3.847 becomes "3.85"; temperature
                        // uses the default ToString.
                        string voltageString = battery.Voltage.IsValid ? battery.Voltage.Value.ToString("0.00") : _invalid;
                        string temperatureString = battery.Temperature.IsValid ? battery.Temperature.Value.ToString() : _invalid;
                        _voltLabel[batteryIndex].Text = voltageString + _unitVolt;
                        _tempLabel[batteryIndex].Text = temperatureString + _unitTemp;
                    }
                    else if (battery.LatestType == SmartBatterySensorType.MahCurrent)
                    {
                        string imbalanceString = battery.Imbalance.Value.ToString("0.00");
                        string temperatureString = battery.Temperature.IsValid ? battery.Temperature.Value.ToString() : _invalid;
                        string capacityUsedString = battery.CapacityUsage.IsValid ? battery.CapacityUsage.Value.ToString() : _invalid;
                        string dischargeCurrentString = battery.DischargeCurrent.IsValid ? battery.DischargeCurrent.Value.ToString("0.00") : _invalid;
                        _imbalanceLabel[batteryIndex].Text = imbalanceString + _unitVolt;
                        _tempLabel[batteryIndex].Text = temperatureString + _unitTemp;
                        _capUsedLabel[batteryIndex].Text = capacityUsedString + _unitCapacity;
                        _currentLabel[batteryIndex].Text = dischargeCurrentString + _unitCurrent;
                    }
                    else if (battery.LatestType == SmartBatterySensorType.Cycles)
                    {
                        _cyclesLabel[batteryIndex].Text = battery.Cycles.IsValid ? battery.Cycles.Value.ToString() : _invalid;
                    }

                    // Cells past the eight shown are skipped. Cells below CellCount turn active,
                    // while cells at or above it get a value but keep the inactive color. Example:
                    // CellCount 6 with 8 voltages leaves cells 0 to 5 white and cells 6 and 7
                    // grey.
                    if (battery.LatestType == SmartBatterySensorType.VoltsTemp)
                    {
                        for (int c = 0; c < battery.CellVoltages.Length; c++)
                        {
                            if (c < _cellVolts.GetLength(1))
                            {
                                _cellVolts[batteryIndex, c].SetValue(battery.CellVoltages[c]);
                                // If a cell if declared inside the pack...
                                if (c < battery.CellCount)
                                    _cellVolts[batteryIndex, c].MakeActive();
                            }
                        }
                    }

                    // Restarted after every accepted update of any sensor type, so the countdown
                    // always runs from the latest message.
                    _batteryTimers[batteryIndex].Stop();
                    _batteryTimers[batteryIndex].Start();
                }, null);
            }
            _isInEvent = false;
        }

		/// <summary>
		/// Slots outside 0 and 1 are ignored. The cell layout takes the state directly, but the
		/// detail labels only become Visible or Invisible, so Gone collapses the cell grid while
		/// keeping the labels' space.
		/// </summary>
		private void SetBatteryVisibility(int idx, ViewStates state)
		{
			if (idx >= 0 && idx < 2)
			{
				_batteryCellsLayouts[idx].Visibility = state;
				for (int i = 0; i < _batteryDetails_1.Length; i++)
				{
					if (idx == 0)
						_batteryDetails_1[i].Visibility = (state == ViewStates.Visible) ? state : ViewStates.Invisible;
					else
						_batteryDetails_2[i].Visibility = (state == ViewStates.Visible) ? state : ViewStates.Invisible;
				}
			}
		}

        /// <summary>
        /// Elapse handler for slot 0, also called directly from InitModule. It posts to the UI
        /// thread and sets slot 0 Visible.
        /// </summary>
        private void InhibitBattery1(object source, ElapsedEventArgs e)
        {
            _batteryTimers[0].Interval = TimerDuration;
			Application.SynchronizationContext.Post(_ =>
			{
				SetBatteryVisibility(0, ViewStates.Visible);
			}, null);
		}

		/// <summary>
		/// Elapse handler for slot 1: sets it Gone, which collapses the cell grid and hides the
		/// labels until OnBatteryUpdate shows them again.
		/// </summary>
		private void InhibitBattery2(object source, ElapsedEventArgs e)
		{
			_batteryTimers[1].Interval = TimerDuration;
			Application.SynchronizationContext.Post(_ =>
			{
				SetBatteryVisibility(1, ViewStates.Gone);
			}, null);
		}

		#endregion

		#region Cell Collection callapsing

		/// <summary>
		/// Looks up the title and value views by id and passes the current color fields, which must
		/// already be set.
		/// </summary>
		private CellViewCollection MakeCell(View view, int titleId, int valueId)
		{
			return new CellViewCollection(
				view.FindViewById<TextView>(titleId),
				view.FindViewById<TextView>(valueId),
				_activeColor, _inactiveColor);
		}

		/// <summary>
		/// Pairs one cell's title and value views; both start in the inactive color and switch to
		/// the active color on the first MakeActive.
		/// </summary>
		private class CellViewCollection
		{
			private readonly Android.Graphics.Color _activeColor;
			private readonly Android.Graphics.Color _inactiveColor;
			private readonly string _unitLabel;

			private readonly TextView _title;
			private readonly TextView _value;
			/// <summary>
			/// Latches true on the first MakeActive so the colors are set only once; nothing resets
			/// it, so a cell stays active until the view is rebuilt.
			/// </summary>
			private bool _updated;

			public CellViewCollection(TextView title, TextView value, Android.Graphics.Color active, Android.Graphics.Color inactive)
			{
				_unitLabel = " V";
				_updated = false;

				_title = title;
				_value = value;
				_activeColor = active;
				_inactiveColor = inactive;
				_title.SetTextColor(_inactiveColor);
				_value.SetTextColor(_inactiveColor);
			}

			public void SetValue(VerifiableField cell)
			{
				// An invalid cell shows "--- V"; a valid one is formatted to two decimals, e.g.
				// 4.2 becomes "4.20 V".
				_value.Text = (cell.IsValid ? cell.Value.ToString("0.00") : "---") + _unitLabel;
			}

			public void SetValue()
			{
				_value.Text = "---" + _unitLabel;
			}

			public void MakeActive()
			{
				if (!_updated)
				{
					_updated = true;
					_title.SetTextColor(_activeColor);
					_value.SetTextColor(_activeColor);
				}
			}
		}

		#endregion
	}
}
