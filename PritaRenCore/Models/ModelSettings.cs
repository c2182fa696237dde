using System;
using System.Collections.Generic;
using PritaRen.Core.Utilities;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// One drive mode of a model.
    /// </summary>
    public class DriveMode : PropertyChangedRepeater
    {
        private SteeringSettings _steering;
        private ThrottleBrakeSettings _throttleBrake;

        public DriveMode()
        {
            Steering = new SteeringSettings();
            ThrottleBrake = new ThrottleBrakeSettings();
        }

        public string Name { get; set; }

        /// <summary>
        /// Colour of the drive mode's flag, "#RRGGBB"; the first of the colours until one is chosen.
        /// </summary>
        public string FlagColorHex { get; set; } = ThemeColorHelper.GetDefaultModelColorHex();

        /// <summary>
        /// Position of the drive mode in the drive mode list.
        /// </summary>
        public int SortOrder { get; set; }

        /// <summary>
        /// The aux channels' settings in this drive mode, aux channel 1 first.
        /// </summary>
        public List<AuxSettings> AuxFeatures { get; set; } = new List<AuxSettings>();

        public SteeringSettings Steering
        {
            get => _steering;
            set
            {
                _steering = value;
                Repeat(nameof(Steering), value);
            }
        }

        /// <summary>
        /// The stability control's gains and priority in this drive mode.
        /// </summary>
        public AvcSettings AvcSettings { get; set; } = new AvcSettings();
        public ThrottleBrakeSettings ThrottleBrake
        {
            get => _throttleBrake;
            set
            {
                _throttleBrake = value;
                Repeat(nameof(ThrottleBrake), value);
            }
        }
    }

    /// <summary>
    /// The steering in a drive mode: its rate (travel in percent) and the control that sets it on
    /// the fly, its curve, speed and trim, the override rate, and the rear steering of an
    /// electronic all-wheel-steering model.
    /// </summary>
    public class SteeringSettings : ServoCurveSettings
    {
        private int _rate = 100;
        private Trimmer _rateOtfButton = Trimmer.None;
        private int _overrideRate = 100;
        private Trimmer _overrideOtfButton = Trimmer.None;
        private EAWSMode _awsMode = EAWSMode.Disabled;
        private int _awsRearRate = 100;
        private bool _matchRearWheelTrim;

        public int Rate
        {
            get => _rate;
            set => SetProperty(ref _rate, value);
        }

        public Trimmer RateOtfButton
        {
            get => _rateOtfButton;
            set => SetProperty(ref _rateOtfButton, value);
        }

        /// <summary>
        /// The rate that applies while the override control is held, and that control.
        /// </summary>
        public int OverrideRate
        {
            get => _overrideRate;
            set => SetProperty(ref _overrideRate, value);
        }

        public Trimmer OverrideOtfButton
        {
            get => _overrideOtfButton;
            set => SetProperty(ref _overrideOtfButton, value);
        }

        /// <summary>
        /// How the rear wheels of an electronic all-wheel-steering model steer.
        /// </summary>
        public EAWSMode AwsMode
        {
            get => _awsMode;
            set => SetProperty(ref _awsMode, value);
        }

        /// <summary>
        /// Travel of the rear steering servo, in percent of the front's.
        /// </summary>
        public int AwsRearRate
        {
            get => _awsRearRate;
            set => SetProperty(ref _awsRearRate, value);
        }

        /// <summary>
        /// The rear wheels take the steering trim too.
        /// </summary>
        public bool MatchRearWheelTrim
        {
            get => _matchRearWheelTrim;
            set => SetProperty(ref _matchRearWheelTrim, value);
        }
    }

    /// <summary>
    /// One aux channel's function: the name and abbreviation the user gave it (empty for the
    /// channel's default), the control that drives it and how, and its servo speed. Raises
    /// PropertyChanged when a value changes.
    /// </summary>
    public class AuxSettings : PropertyChangedRepeater
    {
        private string _name;
        private string _abbr;
        private Trimmer _inputOtfButton = Trimmer.None;
        private TrimmerBehavior _trimmerType = TrimmerBehavior.TRIMMER_POSITION;
        private TrimmerMomentaryOption _trimmerMomentaryOption = TrimmerMomentaryOption.Off;
        private AuxBehavior _auxType = AuxBehavior.Button;
        private int _trimSteps = ServoCurveSettings.DefaultTrimSteps;
        private int _servoSpeed;
        private Trimmer _speedOtfButton = Trimmer.None;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Abbr
        {
            get => _abbr;
            set => SetProperty(ref _abbr, value);
        }

        public Trimmer InputOtfButton
        {
            get => _inputOtfButton;
            set => SetProperty(ref _inputOtfButton, value);
        }

        /// <summary>
        /// The aux channel (1 is the first) these settings are for.
        /// </summary>
        public int AuxChannelNumber { get; set; }

        /// <summary>
        /// How the channel follows its control.
        /// </summary>
        public TrimmerBehavior TrimmerType
        {
            get => _trimmerType;
            set => SetProperty(ref _trimmerType, value);
        }

        /// <summary>
        /// Whether a trimmer driving the channel springs back (one way or both) when let go.
        /// </summary>
        public TrimmerMomentaryOption TrimmerMomentaryOption
        {
            get => _trimmerMomentaryOption;
            set => SetProperty(ref _trimmerMomentaryOption, value);
        }

        /// <summary>
        /// How the channel follows its input as a function.
        /// </summary>
        public AuxBehavior AuxType
        {
            get => _auxType;
            set => SetProperty(ref _auxType, value);
        }

        /// <summary>
        /// Steps from end to end when the control steps the channel (TrimStepping).
        /// </summary>
        public int TrimSteps
        {
            get => _trimSteps;
            set => SetProperty(ref _trimSteps, value);
        }

        /// <summary>
        /// Servo speed in percent; 0 moves the servo at full speed.
        /// </summary>
        public int ServoSpeed
        {
            get => _servoSpeed;
            set => SetProperty(ref _servoSpeed, value);
        }

        /// <summary>
        /// The control that sets the servo speed on the fly.
        /// </summary>
        public Trimmer SpeedOtfButton
        {
            get => _speedOtfButton;
            set => SetProperty(ref _speedOtfButton, value);
        }
    }

    /// <summary>
    /// A run timer of a model: how it counts, for how long, the control that starts and pauses
    /// it, and the alert it gives.
    /// </summary>
    public class TimerSettings : IAlertSettings
    {
        public TimerType Type { get; set; } = TimerType.Descending;

        public TimeSpan Duration { get; set; } = TimeSpan.FromMinutes(5);

        public Trimmer OtfButton { get; set; } = Trimmer.None;

        /// <summary>
        /// The timer gives its alert.
        /// </summary>
        public bool Enabled { get; set; } = true;

        public AlertNotificationType Notification { get; set; } = AlertNotificationType.Voice;
    }

    /// <summary>
    /// Logging of telemetry to a file: started and stopped with the trigger control.
    /// </summary>
    public class TelemFileSettings
    {
        public bool Enabled { get; set; }

        /// <summary>
        /// Name of the log file, without its extension.
        /// </summary>
        public string FileName { get; set; } = "TelemetryLog";

        /// <summary>
        /// When set, a started log runs until the model changes; the trigger does not stop it.
        /// </summary>
        public bool OneTime { get; set; }

        public Trimmer TriggerOtfButton { get; set; } = Trimmer.None;

        /// <summary>
        /// Also log the transmitter's inputs.
        /// </summary>
        public bool LogInputs { get; set; }
    }

    /// <summary>
    /// A telemetry sensor's range as the dashboard shows it, and whether it is shown.
    /// </summary>
    public class TelemetrySensorSettings
    {
        public bool ShowOnDashboard { get; set; } = true;

        public float MinValue { get; set; }

        public float MaxValue { get; set; }
    }

    public class RpmTelemetrySettings : TelemetrySensorSettings
    {
        public RpmTelemetrySettings()
        {
            MaxValue = 100000;
        }
    }

    /// <summary>
    /// The alarm given when the transmitter's own battery runs low.
    /// </summary>
    public class TxBatteryAlarmInfo
    {
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Voltage at or under which the alarm is given.
        /// </summary>
        public double Threshold { get; set; } = 3.5;

        public AlertNotificationType AlertType { get; set; } = AlertNotificationType.Voice;

        public string AlertText { get; set; } = "Transmitter battery low";
    }
}
