using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// View model of the dashboard's telemetry page: the model's gauge settings and the readings
    /// as the page shows them. One instance is shared, so the smart ESC page reads the values the
    /// telemetry page works out.
    /// </summary>
    public class DashboardTelemetryViewModel : PritaRenViewModel
    {
        private float _displayedRPM;
        private float _displayedSpeed;
        private float _displayedMinSpeed;
        private float _displayedMaxSpeed;
        private bool _displayedSpeedIsValid;
        private float _displayedTemp;
        private float _displayedMinTemp;
        private float _displayedMaxTemp;
        private bool _displayedTempIsValid;
        private float _displayedFlightPackVoltage;
        private float _displayedMinFlightPackVoltage;
        private float _displayedMaxFlightPackVoltage;
        private bool _displayedFlightPackVoltageIsValid;
        private float _displayedMotorCurrent;
        private float _displayedMinMotorCurrent;
        private float _displayedMaxMotorCurrent;
        private bool _displayedMotorCurrentIsValid;

        public RpmTelemetrySettings RpmSettings => CurrentModel.RpmTelemetrySettings;

        public TelemetrySensorSettings TemperatureSettings => CurrentModel.TemperatureTelemetrySettings;

        public TelemetrySensorSettings RxVoltageSettings => CurrentModel.RxVoltageTelemetrySettings;

        public TelemetrySensorSettings FlightPackVoltageSettings => CurrentModel.FlightPackVoltageTelemetrySettings;

        public bool ShowRpmAsSpeed => CurrentModel.ShowRpmAsSpeed;

        public Units UnitsMode => Settings.UnitsMode;

        /// <summary>
        /// The motor's RPM, and the speed shown (the RPM, or km/h or mph when the model shows RPM
        /// as speed) with its lowest and highest.
        /// </summary>
        public float DisplayedRPM
        {
            get => _displayedRPM;
            set => SetProperty(ref _displayedRPM, value);
        }

        public float DisplayedSpeed
        {
            get => _displayedSpeed;
            set => SetProperty(ref _displayedSpeed, value);
        }

        public float DisplayedMinSpeed
        {
            get => _displayedMinSpeed;
            set => SetProperty(ref _displayedMinSpeed, value);
        }

        public float DisplayedMaxSpeed
        {
            get => _displayedMaxSpeed;
            set => SetProperty(ref _displayedMaxSpeed, value);
        }

        public bool DisplayedSpeedIsValid
        {
            get => _displayedSpeedIsValid;
            set => SetProperty(ref _displayedSpeedIsValid, value);
        }

        public float DisplayedTemp
        {
            get => _displayedTemp;
            set => SetProperty(ref _displayedTemp, value);
        }

        public float DisplayedMinTemp
        {
            get => _displayedMinTemp;
            set => SetProperty(ref _displayedMinTemp, value);
        }

        public float DisplayedMaxTemp
        {
            get => _displayedMaxTemp;
            set => SetProperty(ref _displayedMaxTemp, value);
        }

        public bool DisplayedTempIsValid
        {
            get => _displayedTempIsValid;
            set => SetProperty(ref _displayedTempIsValid, value);
        }

        public float DisplayedFlightPackVoltage
        {
            get => _displayedFlightPackVoltage;
            set => SetProperty(ref _displayedFlightPackVoltage, value);
        }

        public float DisplayedMinFlightPackVoltage
        {
            get => _displayedMinFlightPackVoltage;
            set => SetProperty(ref _displayedMinFlightPackVoltage, value);
        }

        public float DisplayedMaxFlightPackVoltage
        {
            get => _displayedMaxFlightPackVoltage;
            set => SetProperty(ref _displayedMaxFlightPackVoltage, value);
        }

        public bool DisplayedFlightPackVoltageIsValid
        {
            get => _displayedFlightPackVoltageIsValid;
            set => SetProperty(ref _displayedFlightPackVoltageIsValid, value);
        }

        public float DisplayedMotorCurrent
        {
            get => _displayedMotorCurrent;
            set => SetProperty(ref _displayedMotorCurrent, value);
        }

        public float DisplayedMinMotorCurrent
        {
            get => _displayedMinMotorCurrent;
            set => SetProperty(ref _displayedMinMotorCurrent, value);
        }

        public float DisplayedMaxMotorCurrent
        {
            get => _displayedMaxMotorCurrent;
            set => SetProperty(ref _displayedMaxMotorCurrent, value);
        }

        public bool DisplayedMotorCurrentIsValid
        {
            get => _displayedMotorCurrentIsValid;
            set => SetProperty(ref _displayedMotorCurrentIsValid, value);
        }
    }

    /// <summary>
    /// View model of the GPS page: the model's GPS settings, whose altitude type the GPS reading
    /// takes on.
    /// </summary>
    public class TelemetryGPSViewModel : PritaRenViewModel
    {
        public TelemetryGPSViewModel()
        {
            MonitorStatus.Gps.AltitudeType = CurrentModel?.GPSTelemetrySettings.AltitudeType ?? EGPSAltitudeType.Relative;
        }
    }

    /// <summary>
    /// View model of a gauge panel page; the panel's layout reads the model's panels itself.
    /// </summary>
    public class TelemetryGaugePanelViewModel : PritaRenViewModel
    {
    }

    /// <summary>
    /// View model of the priority monitor page, which reads Globals.PriorityMon.
    /// </summary>
    public class TelemetryPriorityMonitorPageViewModel : PritaRenViewModel
    {
    }

    /// <summary>
    /// View model of the smart battery page, which shows the monitor's smart batteries.
    /// </summary>
    public class TelemetrySmartBattViewModel : PritaRenViewModel
    {
    }

    /// <summary>
    /// View model of the smart ESC page, which shows the monitor's ESC and smart battery readings.
    /// </summary>
    public class TelemetrySmartEscViewModel : PritaRenViewModel
    {
    }
}
