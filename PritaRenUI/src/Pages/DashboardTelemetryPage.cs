/*
 * Shows a live telemetry dashboard with radial gauges and text fields for speed or RPM,
 * temperature, receiver and flight pack voltage, motor current and link quality, all fed from the
 * view model's MonitorStatus. OnCreateView binds the views and starts a background loop. Every 50
 * ms the loop reads MonitorStatus, converts RPM into speed when asked, and copies the results into
 * the view model's Displayed* properties on the UI thread. Property-change handlers are attached
 * in OnResume and detached in OnPause; they route each changed name to an Apply* method that posts
 * gauge and min/max text updates to the UI thread. The nested group classes hold each gauge's
 * views and decide which ones are visible. OnDestroyView cancels the loop and withdraws the packet
 * request made at creation.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Fragment = AndroidX.Fragment.App.Fragment;
using PritaRen.Core.Models;
using PritaRen.UI.Views.Telemetry;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using LorsaVel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace PritaRen.UI.Pages
{
    /// <summary>
    /// The Register attribute gives the fragment a fixed Java class name, which Android uses to
    /// find and re-create the fragment by name.
    /// </summary>
    [Android.Runtime.Register("pritaren.ui.fragments.DashboardTelemetryPage")]
    public class DashboardTelemetryPage : DashboardPageBase<DashboardTelemetryViewModel>
    {
        /// <summary>
        /// Image whose drawable is swapped among the seven signal-strength icons; it is bound in
        /// FindViews and changed only on the UI thread.
        /// </summary>
        private ImageView _sigStrengthImage;
        /// <summary>
        /// Cancelled in OnDestroyView to end the monitor loop, and replaced each time
        /// StartMonitorTask runs.
        /// </summary>
        private CancellationTokenSource _cts;
        private Task _monitorTask;
        /// <summary>
        /// Bar count currently shown; the loop's UI callback compares against it, so the icon is
        /// only re-set when the count actually changes.
        /// </summary>
        private int _curSignalBars = 1;
        private TextView _framesLostText;
        private TextView _holdsText;
        private TextView _aFadesText;
        private TextView _rxVoltageText;
        private TextView _DisplayedMinMotorCurrent;
        private TextView _DisplayedMaxMotorCurrent;
        private ImageButton _ResetMotorCurrentCommandBtn;
        /// <summary>
        /// The three groups exist from construction, but their view fields stay null until
        /// FindViews fills them, so nothing may touch their views before OnCreateView has run.
        /// </summary>
        VoltageGroup _voltGroup = new VoltageGroup();
        RpmGroup _rpmGroup = new RpmGroup();
        TemperatureGroup _tempGroup = new TemperatureGroup();
        /// <summary>
        /// Maps a bar count of 1 to 7 to its icon; UpdateSigStrengthIcon falls back to the one-bar
        /// icon for any count outside these keys.
        /// </summary>
        private Dictionary<int, int> _sigStrengthMap = new()
        {
            { 1, Resource.Drawable.IconSigStrength1 },
            { 2, Resource.Drawable.IconSigStrength2 },
            { 3, Resource.Drawable.IconSigStrength3 },
            { 4, Resource.Drawable.IconSigStrength4 },
            { 5, Resource.Drawable.IconSigStrength5 },
            { 6, Resource.Drawable.IconSigStrength6 },
            { 7, Resource.Drawable.IconSigStrength7 }
        };
        /// <summary>
        /// Last frames-lost count shown; starting at int.MinValue makes the first valid QoS event
        /// differ from it and so refresh the text.
        /// </summary>
        private int _curFramesLost = int.MinValue;

        /// <summary>
        /// The parameterless form passes an empty parameter string to the base page.
        /// </summary>
        public DashboardTelemetryPage():base(string.Empty)
        {
        }

        /// <summary>
        /// Passes the JSON parameter string unchanged to the base page.
        /// </summary>
        public DashboardTelemetryPage(string jsonParams) : base(jsonParams)
        {
        }

        /// <summary>
        /// The order of steps matters: StartMonitorTask's UI callback, UpdateVisibility and
        /// RegisterResetButtonHandlers all use views that FindViews must have bound first.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflated without a parent, so layout parameters from the container are not applied
            // to the root view.
            MainView = inflater.Inflate(Resource.Layout.DashboardTelemetry, null);

            // Explicitly enable QoS packets, speed packets, and distance packets for the dashboard
            ViewModel.MonitorStatus.InputValuesNeeded = true;
            // Reads the view model's settings for the gauge ranges and labels, so the view model
            // has to be ready at this point.
            FindViews(MainView);
            StartMonitorTask();
            UpdateVisibility(MainView);
            RegisterResetButtonHandlers();
            // Always create new QoS event first to clear out previous when fragment is recreated
            ViewModel.MonitorStatus.QosPropertyChanged -= OnQosUpdate;
            // Because the removal just above runs first, a re-created view never holds the handler
            // twice; removing a handler that is not attached has no effect.
            ViewModel.MonitorStatus.QosPropertyChanged += OnQosUpdate;
            return MainView;
        }

        /// <summary>
        /// Refreshes every gauge and text at once, since notifications raised while paused were not
        /// observed, then attaches the two change handlers; removing before adding keeps a single
        /// subscription if OnResume runs twice without OnPause.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            ApplyAllSettings();
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            ViewModel.MonitorStatus.PropertyChanged -= MonitorStatus_PropertyChanged;
            ViewModel.MonitorStatus.PropertyChanged += MonitorStatus_PropertyChanged;
        }

        /// <summary>
        /// Detaches only the handlers attached in OnResume; the monitor loop and the QoS handler
        /// keep running until OnDestroyView.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            ViewModel.MonitorStatus.PropertyChanged -= MonitorStatus_PropertyChanged;
        }

        /// <summary>
        /// Shows or hides each gauge group from its ShowOnDashboard setting; startMargin grows by
        /// dy for each of the RPM and temperature groups shown, so with both shown it ends at 102.
        /// </summary>
        private void UpdateVisibility(View view)
        {
            int startMargin = 0;
            int dy = 51; // dip
            SetRpmVisibilityAndMargin(ref startMargin, dy);
            SetTemperatureVisibilityAndMargin(ref startMargin, dy);
            SetVoltageVisibilityAndMargin(ref startMargin, dy);
        }

        /// <summary>
        /// Lets VoltageGroup pick which voltage gauge to show, and hides the voltage group's own
        /// ruler when neither the RPM nor the temperature gauge is shown.
        /// </summary>
        private void SetVoltageVisibilityAndMargin(ref int startMargin, int dy)
        {
            _voltGroup.ToggleVisibility(ViewModel);
            if (!ViewModel.RpmSettings.ShowOnDashboard && !ViewModel.TemperatureSettings.ShowOnDashboard)
            {
                _voltGroup.HideRuler();
            }
        }

        /// <summary>
        /// TemperatureGroup.SetVisibility also sets its ruler, so HideRuler has to come after it;
        /// in the other order the ruler would reappear whenever temperature is shown without RPM.
        /// </summary>
        private void SetTemperatureVisibilityAndMargin(ref int startMargin, int dy)
        {
            _tempGroup.SetVisibility(ViewModel.TemperatureSettings.ShowOnDashboard);

            if (ViewModel.TemperatureSettings.ShowOnDashboard)
            {
                startMargin += dy;

                if (!ViewModel.RpmSettings
                    .ShowOnDashboard)
                {
                    _tempGroup.HideRuler();
                }
            }
        }

        /// <summary>
        /// RpmGroup binds no ruler, so only its gauge, labels and reset button change here, plus
        /// the margin counter.
        /// </summary>
        private void SetRpmVisibilityAndMargin(ref int startMargin, int dy)
        {
            _rpmGroup.SetVisibility(ViewModel.RpmSettings.ShowOnDashboard);
            if (ViewModel.RpmSettings.ShowOnDashboard)
            {
                startMargin += dy;
            }
        }

        /// <summary>
        /// The loop sees the cancellation at the top of its next pass, within about one 50 ms
        /// delay; clearing InputValuesNeeded undoes the request made in OnCreateView.
        /// </summary>
        public override void OnDestroyView()
        {
            _cts.Cancel();
            ViewModel.MonitorStatus.QosPropertyChanged -= OnQosUpdate;
            base.OnDestroyView();

            // Remove explicit packet enables as we're leaving the dashboard
            ViewModel.MonitorStatus.InputValuesNeeded = false;
        }

        /// <summary>
        /// Must run on the UI thread because it changes an ImageView. For example, 5 gives
        /// IconSigStrength5, while 0 or 9 give IconSigStrength1; the count is recorded in
        /// _curSignalBars either way.
        /// </summary>
        private void UpdateSigStrengthIcon(int numBars)
        {
            _curSignalBars = numBars;

            var imageResource = Resource.Drawable.IconSigStrength1;
            if(_sigStrengthMap.ContainsKey(_curSignalBars))
            {
                imageResource = _sigStrengthMap[_curSignalBars];
            }

            _sigStrengthImage.SetImageResource(imageResource);
        }

        /// <summary>
        /// Periodically reads monitoring data and updates the signal strength icon and the displayed telemetry values.
        /// </summary>
        private void StartMonitorTask()
        {
            // Reset so the first pass compares against one bar, the same value the loop reports
            // when QoS data has expired.
            _curSignalBars = 1;
            _cts = new CancellationTokenSource();
            var token = _cts.Token;

            // The loop body runs off the UI thread and only reads MonitorStatus and the view
            // model; every write to the views and to the Displayed* properties is pushed through
            // Activity.RunOnUiThread below.
            _monitorTask = Task.Factory.StartNew(async () =>
            {
                // Checked once per pass, so cancellation takes effect only after the current pass
                // and its delay finish.
                while (!token.IsCancellationRequested)
                {
                    int throttle = ViewModel.MonitorStatus.ThrottleInputPercent;
                    int newSignalBars = 1;

                    // QoS data counts only until QosEndOfLife; past that moment the icon falls
                    // back to one bar.
                    if (DateTime.Now < ViewModel.MonitorStatus.QosEndOfLife)
                    {
                        newSignalBars = ViewModel.MonitorStatus.SignalStrengthBars;
                    }

                    #region RPM / Speed Calcs
                    float dispRPM = 0;
                    float dispSpeed = 0;
                    float dispSpeedMin = 0;
                    float dispSpeedMax = 0;
                    bool dispSpeedValid = false;

                    // Both branches yield the same outputs: dispRPM for the RPM display, and
                    // dispSpeed with its min and max, which stay in RPM unless ShowRpmAsSpeed
                    // converts them.
                    if (ViewModel.MonitorStatus.EscRPM.IsValid)
                    {
                        // Need mechanical RPM.
                        Model curModel = ViewModel.CurrentModel;
                        // The pole count, doubled, is handed to CalcEscMechanicalRpm as its second
                        // argument; for example, a PoleCount of 14 passes 28.
                        double mechRpms = (int)curModel.PoleCount * 2;
                        dispRPM = (float)UnitConversion.CalcEscMechanicalRpm(ViewModel.MonitorStatus.Speed, mechRpms);
                        dispSpeed = dispRPM;
                        dispSpeedMin = (float)UnitConversion.CalcEscMechanicalRpm(ViewModel.MonitorStatus.MinSpeed, mechRpms);
                        dispSpeedMax = (float)UnitConversion.CalcEscMechanicalRpm(ViewModel.MonitorStatus.MaxSpeed, mechRpms);
                        dispSpeedValid = ViewModel.MonitorStatus.SpeedIsValid;

                        // Converts through kph using the model's RollOut first; for imperial units
                        // the kph values then go through guim_makeMPH.
                        if (ViewModel.ShowRpmAsSpeed)
                        {
                            float kphFromRpm = UnitConversion.guit_rpm2kph(dispSpeed, curModel.RollOut);
                            float kphMinFromRpm = UnitConversion.guit_rpm2kph(dispSpeedMin, curModel.RollOut);
                            float kphMaxFromRpm = UnitConversion.guit_rpm2kph(dispSpeedMax, curModel.RollOut);


                            if (ViewModel.UnitsMode == Units.Metric)
                            {
                                dispSpeed = kphFromRpm;
                                dispSpeedMin = kphMinFromRpm;
                                dispSpeedMax = kphMaxFromRpm;
                            }
                            else // Imperial
                            {
                                dispSpeed = UnitConversion.guim_makeMPH(kphFromRpm);
                                dispSpeedMin = UnitConversion.guim_makeMPH(kphMinFromRpm);
                                dispSpeedMax = UnitConversion.guim_makeMPH(kphMaxFromRpm);
                            }
                        }
                    }
                    else
                    {
                        // Without a valid EscRPM, the raw Speed and its min and max are used as
                        // they are.
                        dispRPM = ViewModel.MonitorStatus.Speed;
                        dispSpeed = dispRPM;
                        dispSpeedMin = ViewModel.MonitorStatus.MinSpeed;
                        dispSpeedMax = ViewModel.MonitorStatus.MaxSpeed;
                        dispSpeedValid = ViewModel.MonitorStatus.SpeedIsValid;

                        if (ViewModel.ShowRpmAsSpeed)
                        {
                            Model curModel = ViewModel.CurrentModel;

                            // The factor depends only on the units mode; for example, a Speed of
                            // 20000 with a RollOut of 50 gives 20000 × 50 × 6e-05 = 60 in metric
                            // mode.
                            float mpsToView = (ViewModel.UnitsMode == Units.Imperial) 
                                ? 3.7282272e-05f 
                                : 6e-05f;

                            dispSpeed = dispSpeed * curModel.RollOut * mpsToView;
                            dispSpeedMin = dispSpeedMin * curModel.RollOut * mpsToView;
                            dispSpeedMax = dispSpeedMax * curModel.RollOut * mpsToView;
                        }
                    }

                    // Written from the background thread straight onto MonitorStatus, unlike the
                    // Displayed* values, which go through the UI thread.
                    ViewModel.MonitorStatus.DisplaySpeed = dispSpeed;
                    #endregion RPM / Speed Calcs

                    #region Temperature Calcs
                    // Temperature, flight pack and motor current values are passed through
                    // unchanged, validity flags included.
                    float dispTemp = 0;
                    float dispTempMin = 0;
                    float dispTempMax = 0;
                    bool dispTempValid = false;


                        dispTemp = ViewModel.MonitorStatus.Temperature;
                        dispTempMin = ViewModel.MonitorStatus.MinTemperature;
                        dispTempMax = ViewModel.MonitorStatus.MaxTemperature;
                        dispTempValid = ViewModel.MonitorStatus.TemperatureIsValid;
                    #endregion Temperature Calcs

                    #region Flight Pack Calcs
                    float dispFlightPackVoltage = 0;
                    float dispFlightPackVoltageMin = 0;
                    float dispFlightPackVoltageMax = 0;
                    bool dispFlightPackVoltageValid = false;                                                          
                    
                    dispFlightPackVoltage = ViewModel.MonitorStatus.FlightPackVoltage;
                    dispFlightPackVoltageMin = ViewModel.MonitorStatus.MinFlightPackVoltage;
                    dispFlightPackVoltageMax = ViewModel.MonitorStatus.MaxFlightPackVoltage;
                    dispFlightPackVoltageValid = ViewModel.MonitorStatus.FlightPackVoltageIsValid;
                    #endregion Flight Pack Calcs

                    #region Motor Current Calcs
                    float dispMotorCurrent = 0;
                    float dispMotorCurrentMin = 0;
                    float dispMotorCurrentMax = 0;
                    bool dispMotorCurrentValid = false;                                                          
                    
                    dispMotorCurrent = ViewModel.MonitorStatus.MotorCurrent;
                    dispMotorCurrentMin = ViewModel.MonitorStatus.MotorCurrentMin;
                    dispMotorCurrentMax = ViewModel.MonitorStatus.MotorCurrentMax;
                    dispMotorCurrentValid = ViewModel.MonitorStatus.MotorCurrentIsValid;
                    #endregion Motor Current Calcs

                    // The lambda captures this pass's locals, so each posted update applies its
                    // own snapshot even if the next pass has started.
                    Activity.RunOnUiThread(() =>
                    {
                        // Only the UI thread reads and writes _curSignalBars here, so the
                        // comparison and the icon change cannot interleave.
                        if (newSignalBars != _curSignalBars)
                        {
                            UpdateSigStrengthIcon(newSignalBars);
                        }

                        #region Apply RPM / Speed Calcs
                        // Each property is assigned only when it differs, so unchanged values
                        // never go through the setters; ViewModel_PropertyChanged reacts to
                        // notifications carrying these names. Floats are compared exactly, so even
                        // a tiny change is written.
                        if (ViewModel.DisplayedRPM != dispRPM)
                            ViewModel.DisplayedRPM = dispRPM;

                        if (ViewModel.DisplayedSpeed != dispSpeed)
                            ViewModel.DisplayedSpeed = dispSpeed;

                        if (ViewModel.DisplayedMinSpeed != dispSpeedMin)
                            ViewModel.DisplayedMinSpeed = dispSpeedMin;

                        if (ViewModel.DisplayedMaxSpeed != dispSpeedMax)
                            ViewModel.DisplayedMaxSpeed = dispSpeedMax;

                        if (ViewModel.DisplayedSpeedIsValid != dispSpeedValid)
                            ViewModel.DisplayedSpeedIsValid = dispSpeedValid;
                        #endregion Apply RPM / Speed Calcs

                        #region Apply Temperature Calcs
                        if (ViewModel.DisplayedTemp != dispTemp)
                            ViewModel.DisplayedTemp = dispTemp;

                        if (ViewModel.DisplayedMinTemp != dispTempMin)
                            ViewModel.DisplayedMinTemp = dispTempMin;

                        if (ViewModel.DisplayedMaxTemp != dispTempMax)
                            ViewModel.DisplayedMaxTemp = dispTempMax;

                        if (ViewModel.DisplayedTempIsValid != dispTempValid)
                            ViewModel.DisplayedTempIsValid = dispTempValid;
                        #endregion Apply Temperature Calcs

                        #region Apply Flight Pack Calcs
                        if (ViewModel.DisplayedFlightPackVoltage != dispFlightPackVoltage)
                            ViewModel.DisplayedFlightPackVoltage = dispFlightPackVoltage;

                        if (ViewModel.DisplayedMinFlightPackVoltage != dispFlightPackVoltageMin)
                            ViewModel.DisplayedMinFlightPackVoltage = dispFlightPackVoltageMin;

                        if (ViewModel.DisplayedMaxFlightPackVoltage != dispFlightPackVoltageMax)
                            ViewModel.DisplayedMaxFlightPackVoltage = dispFlightPackVoltageMax;

                        if (ViewModel.DisplayedFlightPackVoltageIsValid != dispFlightPackVoltageValid)
                            ViewModel.DisplayedFlightPackVoltageIsValid = dispFlightPackVoltageValid;
                        #endregion Apply Flight Pack Calcs

                        #region Apply Motor Current Calcs
                        if (ViewModel.DisplayedMotorCurrent != dispMotorCurrent)
                            ViewModel.DisplayedMotorCurrent = dispMotorCurrent;

                        if (ViewModel.DisplayedMinMotorCurrent != dispMotorCurrentMin)
                            ViewModel.DisplayedMinMotorCurrent = dispMotorCurrentMin;

                        if (ViewModel.DisplayedMaxMotorCurrent != dispMotorCurrentMax)
                            ViewModel.DisplayedMaxMotorCurrent = dispMotorCurrentMax;

                        if (ViewModel.DisplayedMotorCurrentIsValid != dispMotorCurrentValid)
                            ViewModel.DisplayedMotorCurrentIsValid = dispMotorCurrentValid;
                        #endregion Apply Motor Current Calcs
                    });

                    // Sets the pace at about 20 passes a second; the delay itself is not tied to
                    // the token.
                    await Task.Delay(50);
                };
            }, _cts.Token);
        }

        /// <summary>
        /// Builds the gauge models and binds every view. Each group's FindViews must run before its
        /// SetGaugeModel, which adds the new gauge into the group's GaugeLayout.
        /// </summary>
        private void FindViews(View view)
        {
            // The RPM gauge is named with the speed abbreviation and reads speed input when the
            // current model shows RPM as speed, otherwise RPM, within the range from RpmSettings.
            var sensorGaugeModel = new SensorGaugeModel
            {
                Name = Resources.GetString(UnitsStringService.GetSpeedAbbreviation()),
                Gauge = GaugeType.Speed,
                OverlayStyle = GaugeOverlayStyle.Radial,
                InputType = ViewModel.CurrentModel.ShowRpmAsSpeed ? GaugeInputType.Speed : GaugeInputType.Rpm,                
                Minimum = ViewModel.RpmSettings.MinValue,
                Maximum = ViewModel.RpmSettings.MaxValue,
                Colors = new int[]
                {
                    Color.ParseColor("#F26922")
                },
            };
            _rpmGroup.FindViews(view);
            _rpmGroup.SetGaugeModel(Activity, sensorGaugeModel);
            // The same string id supplies both the gauge name above and the label text here.
            int txtStringId = UnitsStringService.GetSpeedAbbreviation();
            _rpmGroup.Text.SetText(txtStringId);

            // The temperature gauge uses two colors and takes its range from TemperatureSettings;
            // its value is set later by ApplyTemperatureValues.
            sensorGaugeModel = new SensorGaugeModel
            {
                Name = Resources.GetString(Resource.String.SensorLang_Temperature),
                Gauge = GaugeType.Speed,
                OverlayStyle = GaugeOverlayStyle.Radial,
                InputType = GaugeInputType.Temperature,
                Minimum = ViewModel.TemperatureSettings.MinValue,
                Maximum = ViewModel.TemperatureSettings.MaxValue,
                Colors = new int[]
                {
                    Color.ParseColor("#1200D5"),
                    Color.ParseColor("#FF0000")
                },
            };
            _tempGroup.FindViews(view);
            _tempGroup.SetGaugeModel(Activity, sensorGaugeModel);


            // The receiver and flight pack models are built together because
            // VoltageGroup.SetGaugeModels takes both at once.
            var rxModel = new SensorGaugeModel
            {
                Name = Resources.GetString(Resource.String.RxVoltage),
                Gauge = GaugeType.Speed,
                OverlayStyle = GaugeOverlayStyle.Radial,
                InputType = GaugeInputType.RxVoltage,
                Minimum = ViewModel.RxVoltageSettings.MinValue,
                Maximum = ViewModel.RxVoltageSettings.MaxValue,
                Colors = new int[]
                {
                    Color.ParseColor("#FF0000"),
                    Color.ParseColor("#0CCF00"),
                },
            };

            var fpModel = new SensorGaugeModel
            {
                Name = Resources.GetString(Resource.String.MainVoltage),
                Gauge = GaugeType.Speed,
                OverlayStyle = GaugeOverlayStyle.Radial,
                InputType = GaugeInputType.FlightPackVoltage,
                Minimum = ViewModel.FlightPackVoltageSettings.MinValue,
                Maximum = ViewModel.FlightPackVoltageSettings.MaxValue,
                Colors = new int[]
                {
                    Color.ParseColor("#FF0000"),
                    Color.ParseColor("#0CCF00"),
                },
            };
            // Binds both voltage sub-groups' layouts, which SetGaugeModels then fills.
            _voltGroup.FindViews(view);
            _voltGroup.SetGaugeModels(Activity, rxModel, fpModel);

            _sigStrengthImage = view.FindViewById<ImageView>(Resource.Id.SigStrengthImage);
            _framesLostText = view.FindViewById<TextView>(Resource.Id.valFrames);            
            
            _DisplayedMinMotorCurrent = view.FindViewById<TextView>(Resource.Id.DisplayedMinMotorCurrent);
            _DisplayedMaxMotorCurrent = view.FindViewById<TextView>(Resource.Id.DisplayedMaxMotorCurrent);
            _ResetMotorCurrentCommandBtn = view.FindViewById<ImageButton>(Resource.Id.ResetMotorCurrentCommandBtn);

            _holdsText = view.FindViewById<TextView>(Resource.Id.valHolds);
            _aFadesText = view.FindViewById<TextView>(Resource.Id.valAFades);
            _rxVoltageText = view.FindViewById<TextView>(Resource.Id.valRxVoltage);
            // The label text comes from a string resource with a colon appended; this step is
            // skipped when the layout has no such view.
            TextView lblRxVoltage = view.FindViewById<TextView>(Resource.Id.lblRxVoltage);
            if (lblRxVoltage != null)
            {
                var r = Resources.GetString(Resource.String.SensorLang_30776_82335);
                lblRxVoltage.Text = $"{r}:";
            }
        }

        /// <summary>
        /// Pushes current values into every display. The Apply* calls post their work, so it lands
        /// on the UI thread after this method returns, while ApplyQosSettings writes the views
        /// directly and so must itself run on the UI thread.
        /// </summary>
        private void ApplyAllSettings()
        {
            ApplyQosSettings();
            ApplyRxVoltageValues();
            ApplyTemperatureValues();
            ApplySpeedValues();
            ApplyFlightPackValues();
            ApplyMotorCurrentValues();
        }

        /// <summary>
        /// Sets the three QoS counters and the receiver voltage text; each falls back to "---" when
        /// its validity flag is false.
        /// </summary>
        private void ApplyQosSettings()
        {

            _framesLostText.Text = FramesLostText();
            _holdsText.Text = HoldsText();
            _aFadesText.Text = A_FadesText();
            _rxVoltageText.Text = ReceiverVoltage();
        }

        /// <summary>
        /// N0 formats with group separators and no decimals, so 12345 shows as "12,345" in an
        /// English culture.
        /// </summary>
        private string FramesLostText()
        {
            string value = "---";
            if (ViewModel.MonitorStatus.QOSIsValid)
            {
                value = $"{ViewModel.MonitorStatus.FramesLost:N0}";
            }
            return value;
        }

        private string A_FadesText()
        {
            string value = "---";
            if (ViewModel.MonitorStatus.QOSIsValid)
            {
                value = $"{ViewModel.MonitorStatus.A_Fades:N0}";
            }
            return value;
        }

        private string HoldsText()
        {
            string value = "---";
            if (ViewModel.MonitorStatus.QOSIsValid)
            {
                value = $"{ViewModel.MonitorStatus.Holds:N0}";
            }
            return value;
        }

        /// <summary>
        /// Gated by RxVoltageIsValid rather than QOSIsValid, and shows two decimals; for example,
        /// 5.1 becomes "5.10 V".
        /// </summary>
        private string ReceiverVoltage()
        {
            string value = "---";
            if (ViewModel.MonitorStatus.RxVoltageIsValid)
            {
                value = $"{ViewModel.MonitorStatus.RxVoltage:N2} V";
            }
            return value;
        }

        /// <summary>
        /// Reads receiver voltage straight from MonitorStatus, since the monitor loop computes no
        /// Displayed* value for it. An invalid reading puts the needle at 0 and both labels at
        /// "---V".
        /// </summary>
        private void ApplyRxVoltageValues()
        {
            /* The Dash is updated from a separate thread on the view model. Setting the gauge value directly 
             * on this background thread is problematic for the UI thread, so need to context switch over to do this 
             * UI thread works -- From the following link - 
             * https://stackoverflow.com/questions/31893344/how-to-perform-ui-update-from-another-thread-in-a-xamarin-forms-app-when-using
             */
            Application.SynchronizationContext.Post(_ =>
            {
                string st = string.Empty;

                if (_voltGroup._rxGroup.RadialGauge != null)
                {
                    _voltGroup._rxGroup.RadialGauge.Value = ViewModel.MonitorStatus.RxVoltageIsValid
                        ? ViewModel.MonitorStatus.RxVoltage
                        : 0;

                    // The range is re-set only when it differs, so unchanged settings leave the
                    // gauge's limits alone on each update.
                    if (_voltGroup._rxGroup.RadialGauge.Minimum != ViewModel.RxVoltageSettings.MinValue)
                        _voltGroup._rxGroup.RadialGauge.SetMinimum(ViewModel.RxVoltageSettings.MinValue);

                    if (_voltGroup._rxGroup.RadialGauge.Maximum != ViewModel.RxVoltageSettings.MaxValue)
                        _voltGroup._rxGroup.RadialGauge.SetMaximum(ViewModel.RxVoltageSettings.MaxValue);
                }

                st = ViewModel.MonitorStatus.RxVoltageIsValid
                        ? $"{ViewModel.MonitorStatus.MinRxVoltage:N1}V"
                        : $"---V";
                _voltGroup._rxGroup.Min.Text = st;

                st = ViewModel.MonitorStatus.RxVoltageIsValid
                        ? $"{ViewModel.MonitorStatus.MaxRxVoltage:N1}V"
                        : $"---V";
                _voltGroup._rxGroup.Max.Text = st;
            }, null);
        }

        /// <summary>
        /// Uses the Displayed* values written by the monitor loop; with DisplayedTempIsValid false,
        /// the gauge reads 0 and the labels show "---°".
        /// </summary>
        private void ApplyTemperatureValues()
        {
            /* The Dash is updated from a separate thread on the view model. Setting the gauge value directly 
             * on this background thread is problematic for the UI thread, so need to context switch over to do this 
             * UI thread works -- From the following link - 
             * https://stackoverflow.com/questions/31893344/how-to-perform-ui-update-from-another-thread-in-a-xamarin-forms-app-when-using
             */
            Application.SynchronizationContext.Post(_ =>
            {
                string st = string.Empty;

                if (_tempGroup.RadialGauge != null)
                {
                    _tempGroup.RadialGauge.Value = ViewModel.DisplayedTempIsValid
                        ? ViewModel.DisplayedTemp
                        : 0;

                    if (_tempGroup.RadialGauge.Minimum != ViewModel.TemperatureSettings.MinValue)
                        _tempGroup.RadialGauge.SetMinimum(ViewModel.TemperatureSettings.MinValue);

                    if (_tempGroup.RadialGauge.Maximum != ViewModel.TemperatureSettings.MaxValue)
                        _tempGroup.RadialGauge.SetMaximum(ViewModel.TemperatureSettings.MaxValue);
                }

                st = ViewModel.DisplayedTempIsValid ? $"{ViewModel.DisplayedMinTemp:N0}°" : $"---°";
                _tempGroup.Min.Text = st;

                st = ViewModel.DisplayedTempIsValid ? $"{ViewModel.DisplayedMaxTemp:N0}°" : $"---°";
                _tempGroup.Max.Text = st;
            }, null);
        }

        /// <summary>
        /// Min and max use two decimals when shown as speed and none when shown as RPM; for
        /// example, 12345.6 gives "12,345.60" or "12,346". The gauge range follows RpmSettings
        /// either way.
        /// </summary>
        private void ApplySpeedValues()
        {
            /* The Dash is updated from a separate thread on the view model. Setting the gauge value directly 
             * on this background thread is problematic for the  UI thread, so need to context switch over to do this 
             * UI thread works -- From the following link - 
             * https://stackoverflow.com/questions/31893344/how-to-perform-ui-update-from-another-thread-in-a-xamarin-forms-app-when-using
             */

            Application.SynchronizationContext.Post(_ =>
            {
                string st = string.Empty;

                if (_rpmGroup.RadialGauge != null)
                {
                    _rpmGroup.RadialGauge.Value = ViewModel.DisplayedSpeedIsValid
                        ? ViewModel.DisplayedSpeed
                        : 0;

                    if (_rpmGroup.RadialGauge.Minimum != ViewModel.RpmSettings.MinValue)
                        _rpmGroup.RadialGauge.SetMinimum(ViewModel.RpmSettings.MinValue);

                    if (_rpmGroup.RadialGauge.Maximum != ViewModel.RpmSettings.MaxValue)
                        _rpmGroup.RadialGauge.SetMaximum(ViewModel.RpmSettings.MaxValue);
                }

                st = ViewModel.DisplayedSpeedIsValid
                        ? (ViewModel.ShowRpmAsSpeed
                            ? $"{ViewModel.DisplayedMinSpeed:N2}"
                            : $"{ViewModel.DisplayedMinSpeed:N0}")
                        : $"---";
                _rpmGroup.Min.Text = st;

                st = ViewModel.DisplayedSpeedIsValid
                        ? (ViewModel.ShowRpmAsSpeed
                            ? $"{ViewModel.DisplayedMaxSpeed:N2}"
                            : $"{ViewModel.DisplayedMaxSpeed:N0}")
                        : $"---";
                _rpmGroup.Max.Text = st;
            }, null);
        }

        /// <summary>
        /// Follows the same pattern as the receiver gauge but is fed from the flight pack
        /// Displayed* values set by the monitor loop, with one decimal, for example "11.1V".
        /// </summary>
        private void ApplyFlightPackValues()
        {
            /* The Dash is updated from a separate thread on the view model. Setting the gauge value directly 
             * on this background thread is problematic for the UI thread, so need to context switch over to do this 
             * UI thread works -- From the following link - 
             * https://stackoverflow.com/questions/31893344/how-to-perform-ui-update-from-another-thread-in-a-xamarin-forms-app-when-using
             */
            Application.SynchronizationContext.Post(_ =>
            {
                string st = string.Empty;

                if (_voltGroup._fpGroup.RadialGauge != null)
                {
                    _voltGroup._fpGroup.RadialGauge.Value = ViewModel.DisplayedFlightPackVoltageIsValid
                        ? ViewModel.DisplayedFlightPackVoltage
                        : 0;

                    if (_voltGroup._fpGroup.RadialGauge.Minimum != ViewModel.FlightPackVoltageSettings.MinValue)
                        _voltGroup._fpGroup.RadialGauge.SetMinimum(ViewModel.FlightPackVoltageSettings.MinValue);

                    if (_voltGroup._fpGroup.RadialGauge.Maximum != ViewModel.FlightPackVoltageSettings.MaxValue)
                        _voltGroup._fpGroup.RadialGauge.SetMaximum(ViewModel.FlightPackVoltageSettings.MaxValue);
                }

                st = ViewModel.DisplayedFlightPackVoltageIsValid
                        ? $"{ViewModel.DisplayedMinFlightPackVoltage:N1}V"
                        : $"---V";
                _voltGroup._fpGroup.Min.Text = st;

                st = ViewModel.DisplayedFlightPackVoltageIsValid
                        ? $"{ViewModel.DisplayedMaxFlightPackVoltage:N1}V"
                        : $"---V";
                _voltGroup._fpGroup.Max.Text = st;
            }, null);
        }

        /// <summary>
        /// Writes only the min and max labels, since no gauge exists for motor current; an invalid
        /// reading shows "---A".
        /// </summary>
        private void ApplyMotorCurrentValues()
        {
            Application.SynchronizationContext.Post(_ =>
            {
                string st = string.Empty;

                st = ViewModel.DisplayedMotorCurrentIsValid
                        ? $"{ViewModel.DisplayedMinMotorCurrent:N1}A"
                        : $"---A";
                _DisplayedMinMotorCurrent.Text = st;

                st = ViewModel.DisplayedMotorCurrentIsValid
                        ? $"{ViewModel.DisplayedMaxMotorCurrent:N1}A"
                        : $"---A";
                _DisplayedMaxMotorCurrent.Text = st;
            }, null);
        }

        /// <summary>
        /// Must run after FindViews, since the handlers attach to the bound buttons; calling it
        /// again would add a second handler to each button.
        /// </summary>
        private void RegisterResetButtonHandlers()
        {
            _rpmGroup.Reset.Click += (s, a) =>
            {
                ViewModel.MonitorStatus.ResetRpmStats();
            };
            _tempGroup.Reset.Click += (s, a) =>
            {
                ViewModel.MonitorStatus.ResetTemperatureStats();
            };
            _voltGroup._rxGroup.Reset.Click += (s, a) =>
            {
                ViewModel.MonitorStatus.ResetRxVoltageStats();
            };
            _voltGroup._fpGroup.Reset.Click += (s, a) =>
            {
                ViewModel.MonitorStatus.ResetFlightPackVoltageStats();
            };

            _ResetMotorCurrentCommandBtn.Click += (s, a) =>
            {
                ViewModel.MonitorStatus.ResetMotorCurrentStats();
            };
        }

        /// <summary>
        /// Refreshes the receiver voltage display when receiver voltage values change.
        /// </summary>
        private void MonitorStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matching by substring catches any name containing RxVoltage, such as MinRxVoltage or
            // RxVoltageIsValid, so any of them refreshes the gauge and its labels.
            if (e.PropertyName.Contains("RxVoltage"))
            {
                ApplyRxVoltageValues();
            }
        }

        /// <summary>
        /// Routes a change to at most one Apply* method by substring match, and the first match
        /// wins. "DisplayedTemp" already matches "DisplayedTempIsValid", while "DisplayedMinTemp"
        /// needs its own test because it does not contain "DisplayedTemp". Names matching no test
        /// are ignored.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Contains("DisplayedTemp") ||
                e.PropertyName.Contains("DisplayedMinTemp") ||
                e.PropertyName.Contains("DisplayedMaxTemp") ||
                e.PropertyName.Contains("TemperatureSettings") ||
                e.PropertyName.Contains("AlertSettings.Temperature"))
            {
                ApplyTemperatureValues();
                return;
            }

            if (e.PropertyName.Contains("DisplayedSpeed") ||
                e.PropertyName.Contains("DisplayedMinSpeed") ||
                e.PropertyName.Contains("DisplayedMaxSpeed") ||
                e.PropertyName.Contains("RpmSettings") ||
                e.PropertyName.Contains("AlertSettings.Rpm"))
            {
                ApplySpeedValues();
                return;
            }

            if (e.PropertyName.Contains("DisplayedFlightPackVoltage") ||
                e.PropertyName.Contains("DisplayedMinFlightPackVoltage") ||
                e.PropertyName.Contains("DisplayedMaxFlightPackVoltage") ||
                e.PropertyName.Contains("FlightPackVoltageSettings") ||
                e.PropertyName.Contains("AlertSettings.FlightPackVoltage"))
            {
                ApplyFlightPackValues();
                return;
            }

            if (e.PropertyName.Contains("DisplayedMinMotorCurrent") ||
                e.PropertyName.Contains("DisplayedMaxMotorCurrent"))
            {
                ApplyMotorCurrentValues();
                return;
            }

        }

        /// <summary>
        /// Refreshes the link quality values when the number of lost frames changes.
        /// </summary>
        private void OnQosUpdate(object sender, PropertyChangedEventArgs e)
        {
            // A change in holds or fades alone does not refresh the text; the counters are redrawn
            // when frames lost changes or on resume.
            if (ViewModel.MonitorStatus.QOSIsValid && _curFramesLost != ViewModel.MonitorStatus.FramesLost)
            {
                _curFramesLost = ViewModel.MonitorStatus.FramesLost;
                Activity.RunOnUiThread(() =>
                {
                    ApplyQosSettings();
                });
            }
        }

        /// <summary>
        /// Gauge group for speed or RPM; it binds no ruler, so its Ruler stays null and
        /// FeatureGroup's null checks skip it.
        /// </summary>
        private class RpmGroup : FeatureGroup
        {
            internal void SetGaugeModel(Context context, SensorGaugeModel model)
            {
                // A value of -1 means MatchParent in both directions, so the gauge fills its
                // layout, centred.
                RelativeLayout.LayoutParams layoutParams = new(-1, -1);
                layoutParams.SetMargins(0, 0, 0, 0);
                layoutParams.AddRule(LayoutRules.CenterInParent);
                RadialGauge = new FullRadialGauge(context, model, false);
                GaugeLayout.AddView(RadialGauge, layoutParams);
            }

            internal void FindViews(View view)
            {
                GaugeLayout = view.FindViewById<LinearLayout>(Resource.Id.SpeedRadialGauge);
                Min = view.FindViewById<TextView>(Resource.Id.DisplayedMinSpeed);
                Max = view.FindViewById<TextView>(Resource.Id.DisplayedMaxSpeed);
                Text = view.FindViewById<TextView>(Resource.Id.rpmText);
                Reset = view.FindViewById<ImageButton>(Resource.Id.ResetRpmCommandBtn);
            }
        }

        /// <summary>
        /// Holds two sub-groups, one per voltage gauge. Of its own fields only Ruler is bound, so
        /// SetVisibility must be called on the sub-groups rather than on this group.
        /// </summary>
        private class VoltageGroup : FeatureGroup
        {
            public FeatureGroup _rxGroup = new FeatureGroup();
            public FeatureGroup _fpGroup = new FeatureGroup();

            /// <summary>
            /// Both gauges share one LayoutParams instance, and each fills and is centred in its
            /// own layout.
            /// </summary>
            internal void SetGaugeModels(Context context, SensorGaugeModel rxModel, SensorGaugeModel fpModel)
            {
                RelativeLayout.LayoutParams layoutParams = new(-1, -1);
                layoutParams.SetMargins(0, 0, 0, 0);
                layoutParams.AddRule(LayoutRules.CenterInParent);
                _rxGroup.RadialGauge = new FullRadialGauge(context, rxModel, false);
                _rxGroup.GaugeLayout.AddView(_rxGroup.RadialGauge, layoutParams);

                _fpGroup.RadialGauge = new FullRadialGauge(context, fpModel, false);
                _fpGroup.GaugeLayout.AddView(_fpGroup.RadialGauge, layoutParams);
            }

            internal void FindViews(View view)
            {
                _rxGroup.Min = view.FindViewById<TextView>(Resource.Id.MinRxVoltage);
                _rxGroup.Max = view.FindViewById<TextView>(Resource.Id.MaxRxVoltage);
                _rxGroup.Text = view.FindViewById<TextView>(Resource.Id.rxBattText);
                _rxGroup.Reset = view.FindViewById<ImageButton>(Resource.Id.ResetRxBatteryCommandBtn);
                _rxGroup.GaugeLayout = view.FindViewById<LinearLayout>(Resource.Id.RXVoltsRadialGauge);

                _fpGroup.Min = view.FindViewById<TextView>(Resource.Id.DisplayedMinFlightPackVoltage);
                _fpGroup.Max = view.FindViewById<TextView>(Resource.Id.DisplayedMaxFlightPackVoltage);
                _fpGroup.Text = view.FindViewById<TextView>(Resource.Id.fpBattText);
                _fpGroup.Reset = view.FindViewById<ImageButton>(Resource.Id.ResetFlightPackBatteryCommandBtn);
                _fpGroup.GaugeLayout = view.FindViewById<LinearLayout>(Resource.Id.FPVoltsRadialGauge);
                Ruler = view.FindViewById<ImageView>(Resource.Id.ruler3);
            }

            /// <summary>
            /// Shows at most one voltage gauge when both are enabled, keeping whichever state
            /// fpVisible held. With both enabled and fpVisible true (its initial value), rx = true
            /// &amp;&amp; (false || false) = false and fp = true &amp;&amp; true = true, so only
            /// the flight pack gauge shows; with fpVisible false the result flips to the receiver
            /// gauge only. With just one enabled, that one shows.
            /// </summary>
            internal void ToggleVisibility(DashboardTelemetryViewModel vm)
            {
                bool fpVisible = _fpGroup.IsVisible;
                _rxGroup.SetVisibility(vm.RxVoltageSettings.ShowOnDashboard && (!fpVisible || fpVisible && !vm.FlightPackVoltageSettings.ShowOnDashboard));
                _fpGroup.SetVisibility(vm.FlightPackVoltageSettings.ShowOnDashboard && (fpVisible || !fpVisible && !vm.RxVoltageSettings.ShowOnDashboard));
            }
        }

        /// <summary>
        /// Temperature gauge group; its ruler is bound and follows the group's visibility.
        /// </summary>
        private class TemperatureGroup : FeatureGroup
        {
            internal void SetGaugeModel(Context context, SensorGaugeModel model)
            {
                RelativeLayout.LayoutParams layoutParams = new(-1, -1);
                layoutParams.SetMargins(0, 0, 0, 0);
                layoutParams.AddRule(LayoutRules.CenterInParent);
                RadialGauge = new FullRadialGauge(context, model, false);
                GaugeLayout.AddView(RadialGauge, layoutParams);
            }

            internal void FindViews(View view)
            {
                GaugeLayout = view.FindViewById<LinearLayout>(Resource.Id.TempRadialGauge);
                Min = view.FindViewById<TextView>(Resource.Id.DisplayedMinTemp);
                Max = view.FindViewById<TextView>(Resource.Id.DisplayedMaxTemp);
                Text = view.FindViewById<TextView>(Resource.Id.tempText);
                Reset = view.FindViewById<ImageButton>(Resource.Id.ResetTemperatureCommandBtn);
                Ruler = view.FindViewById<ImageView>(Resource.Id.ruler2);
            }

            /// <summary>
            /// Assumes Ruler is bound, since it is set here without a null check.
            /// </summary>
            public override void SetVisibility(bool visible)
            {
                base.SetVisibility(visible);
                Ruler.Visibility = visible ? ViewStates.Visible : ViewStates.Gone; 
            }
        }

        /// <summary>
        /// Common holder for one gauge's views. Min, Max, Text and Reset must be bound before
        /// SetVisibility is called, because it null-checks only the layout, the gauge and the
        /// ruler.
        /// </summary>
        private class FeatureGroup
        {
            /// <summary>
            /// Starts true, so VoltageGroup.ToggleVisibility treats the flight pack gauge as shown
            /// before any SetVisibility call.
            /// </summary>
            public bool IsVisible = true;
            public TextView Min;
            public TextView Max;
            public TextView Text;
            public ImageButton Reset;
            public ImageView Ruler;
            public LinearLayout GaugeLayout;
            public PritaRen.UI.Views.Telemetry.Gauge RadialGauge;

            /// <summary>
            /// Uses Gone rather than Invisible, so hidden views take no space in the layout.
            /// </summary>
            public virtual void SetVisibility(bool visible)
            {
                IsVisible = visible;
                ViewStates viewState = visible ? ViewStates.Visible : ViewStates.Gone;
                Min.Visibility = viewState;
                Max.Visibility = viewState;
                Text.Visibility = viewState;
                Reset.Visibility = viewState;
                if (GaugeLayout != null)
                {
                    GaugeLayout.Visibility = viewState;
                }
                if (RadialGauge != null)
                {
                    RadialGauge.Visibility = viewState;
                }
                if (Ruler != null)
                {
                    Ruler.Visibility = viewState;
                }
            }

            /// <summary>
            /// Expects the view's LayoutParameters to be FrameLayout.LayoutParams, and the cast
            /// throws otherwise; assigning them back makes the view lay out again with the new
            /// margin.
            /// </summary>
            protected virtual void SetViewTopMargin(View view, int pixels)
            {
                FrameLayout.LayoutParams layoutParams = (FrameLayout.LayoutParams)view.LayoutParameters;
                layoutParams.TopMargin = pixels;
                layoutParams.TopMargin = pixels;
                view.LayoutParameters = layoutParams;
            }

            /// <summary>
            /// Leaves the rest of the group as it is; a later SetVisibility call can show the ruler
            /// again.
            /// </summary>
            internal void HideRuler()
            {
                if (Ruler != null)
                {
                    Ruler.Visibility = ViewStates.Gone;
                }
            }
        }
    }
}
