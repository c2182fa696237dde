using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PritaRen.Core.Audio;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Core.ViewModels;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// One model's settings as stored and sent to the CP.
    /// </summary>
    public class Model : Utilities.PropertyChangedRepeater
    {
        public string Name { get; set; }

        /// <summary>
        /// The id the CP uses to match the model to its receiver.
        /// </summary>
        public byte ModelMatch { get; set; }

        public EBindType BindingType { get; set; } = EBindType.Unknown;

        public string ModelColorHex { get; set; } = ThemeColorHelper.GetDefaultModelColorHex();

        public ModelType VehicleType { get; set; } = ModelType.Car;

        /// <summary>
        /// The model's picture (a file or resource URI); empty for the vehicle type's default.
        /// </summary>
        public string ModelImagePath { get; set; }

        /// <summary>
        /// Position of the model in the model list.
        /// </summary>
        public int SortOrder { get; set; }

        /// <summary>
        /// How many receiver channels the model uses, and so how many monitors are shown.
        /// </summary>
        public int MonitorCount { get; set; } = 6;

        /// <summary>
        /// Problems found in the model's settings; the model list marks a model that has any.
        /// </summary>
        [JsonIgnore]
        public List<EWarning> Warnings { get; set; } = new List<EWarning>();

        [JsonIgnore]
        public bool HasWarnings => Warnings.Count > 0;

        /// <summary>
        /// The vehicle can drive backwards, so the brake function is named reverse.
        /// </summary>
        public bool ReverseCapable { get; set; } = true;

        /// <summary>
        /// Show the RPM sensor's reading as a speed.
        /// </summary>
        public bool ShowRpmAsSpeed { get; set; }

        /// <summary>
        /// Motor poles of the RPM sensor.
        /// </summary>
        public PoleCount PoleCount { get; set; } = PoleCount.SIX;

        /// <summary>
        /// Speak the drive mode's name when it changes.
        /// </summary>
        public bool SpokenDriveModeEnabled { get; set; }

        public List<DriveMode> DriveModes { get; set; } = new List<DriveMode>();

        public int CurrentDriveModeIndex { get; set; }

        /// <summary>
        /// The drive mode in use; an index past the last drive mode selects the last one. Its
        /// changes are raised as the model's, named "CurrentDriveMode.…".
        /// </summary>
        [JsonIgnore]
        public DriveMode CurrentDriveMode
        {
            get
            {
                var driveMode = DriveModes.Count == 0 ? null : DriveModes[Math.Clamp(CurrentDriveModeIndex, 0, DriveModes.Count - 1)];
                Repeat(nameof(CurrentDriveMode), driveMode);
                return driveMode;
            }
        }

        public TimerSettings Timer1Settings { get; set; } = new TimerSettings();

        public TimerSettings Timer2Settings { get; set; } = new TimerSettings();

        public TimerSettings Timer3Settings { get; set; } = new TimerSettings();

        public TelemFileSettings TelemFileSettings { get; set; } = new TelemFileSettings();

        public RpmTelemetrySettings RpmTelemetrySettings { get; set; } = new RpmTelemetrySettings();

        public AudioEventSettings AudioEventSettings { get; set; } = new AudioEventSettings();

        /// <summary>
        /// The control that clears the telemetry warning showing.
        /// </summary>
        public Trimmer WarningClearButton { get; set; } = Trimmer.None;

        /// <summary>
        /// The channels the throttle/brake and the steering drive: their own channel first, then
        /// the aux channels a mixing function adds (independent brake, dual motors, rear steering,
        /// dual steering servo).
        /// </summary>
        public List<Channel> ThrottleBrakeChannels { get; set; } = new List<Channel> { new Channel { ServoNumber = 0 } };

        public List<Channel> SteeringChannels { get; set; } = new List<Channel> { new Channel { ServoNumber = 1 } };

        /// <summary>
        /// The mixing functions that take an aux channel, and the aux channel (1 is the first)
        /// each takes.
        /// </summary>
        public bool IndependentBrake { get; set; }

        public int IndependentBrakeAuxChannel { get; set; }

        public bool DualElecMotors { get; set; }

        public int DualFrontMotorAuxChannel { get; set; }

        public bool ElecAws { get; set; }

        public int ElecAwsRearServoAuxChannel { get; set; }

        public bool GasDualServoSteering { get; set; }

        public int GasDualSteeringServoAuxChannel { get; set; }

        /// <summary>
        /// The channel of that servo number among the throttle/brake and steering channels, or
        /// null.
        /// </summary>
        public Channel GetChannel(int servoNumber)
        {
            return ThrottleBrakeChannels.Concat(SteeringChannels).FirstOrDefault(c => c.ServoNumber == servoNumber);
        }

        /// <summary>
        /// The settings of that aux channel (1 is the first) in the current drive mode, or null.
        /// </summary>
        public AuxSettings GetAuxChannelSettings(int auxChannelNumber)
        {
            return CurrentDriveMode?.AuxFeatures.FirstOrDefault(a => a.AuxChannelNumber == auxChannelNumber);
        }

        /// <summary>
        /// A control drives an aux channel in every drive mode: each drive mode's aux channel takes
        /// the current drive mode's input control and behaviour for it.
        /// </summary>
        public void ValidateAuxFeatureAcrossDriveModes()
        {
            foreach (var aux in CurrentDriveMode?.AuxFeatures ?? new List<AuxSettings>())
            {
                foreach (var other in DriveModes.SelectMany(d => d.AuxFeatures).Where(a => a.AuxChannelNumber == aux.AuxChannelNumber))
                {
                    other.InputOtfButton = aux.InputOtfButton;
                    other.TrimmerType = aux.TrimmerType;
                }
            }
        }

        /// <summary>
        /// The dashboard's telemetry gauge panels, in the order they are shown.
        /// </summary>
        public List<TelemetryPanel<SensorGaugeModel>> GaugePanels { get; set; } = new List<TelemetryPanel<SensorGaugeModel>>();

        /// <summary>
        /// What drives the model; only a piston engine has the idle-up and its alert.
        /// </summary>
        public PowerSystem Power { get; set; } = PowerSystem.Electric;

        public IdleUpAlertSettings IdleUpAlertSettings { get; set; } = new IdleUpAlertSettings();

        /// <summary>
        /// The model uses the stability control (AVC); its settings are each drive mode's
        /// AvcSettings.
        /// </summary>
        public bool AvcActive { get; set; }

        public LightbarSettings LightbarSettings { get; set; } = new LightbarSettings();

        /// <summary>
        /// The aux channels' travel, subtrim and direction, in the order they were first edited.
        /// </summary>
        public List<Channel> AuxChannels { get; set; } = new List<Channel>();

        /// <summary>
        /// The channel of that aux channel (1 is the first, servo number 2), added when the model
        /// has none yet.
        /// </summary>
        public Channel GetOrAddAuxChannel(int auxChannelNumber)
        {
            var channel = AuxChannels.FirstOrDefault(c => c.AuxChannelNumber == auxChannelNumber);
            if (channel == null)
            {
                channel = new Channel { AuxChannelNumber = auxChannelNumber, ServoNumber = auxChannelNumber + 1 };
                AuxChannels.Add(channel);
            }
            return channel;
        }

        /// <summary>
        /// The settings of that aux channel in the current drive mode; each drive mode that has
        /// none yet gets them, in aux channel order, with the input control and behaviour the
        /// other drive modes use.
        /// </summary>
        public AuxSettings GetOrAddAuxChannelSettings(int auxChannelNumber)
        {
            var existing = DriveModes.SelectMany(d => d.AuxFeatures).FirstOrDefault(a => a.AuxChannelNumber == auxChannelNumber);
            foreach (var driveMode in DriveModes.Where(d => !d.AuxFeatures.Any(a => a.AuxChannelNumber == auxChannelNumber)))
            {
                driveMode.AuxFeatures.Insert(driveMode.AuxFeatures.Count(a => a.AuxChannelNumber < auxChannelNumber), new AuxSettings
                {
                    AuxChannelNumber = auxChannelNumber,
                    InputOtfButton = existing?.InputOtfButton ?? Trimmer.None,
                    TrimmerType = existing?.TrimmerType ?? TrimmerBehavior.TRIMMER_POSITION,
                });
            }
            return GetAuxChannelSettings(auxChannelNumber);
        }

        /// <summary>
        /// The kind of model the model setup chose; the motorcycle kinds have their own setup.
        /// </summary>
        public UiModelType UiModelType { get; set; } = UiModelType.Standard;

        [JsonIgnore]
        public bool VehicleSupportsMotorcycle =>
            UiModelType == UiModelType.ProMotoMX || UiModelType == UiModelType.MotorcycleBasic
            || UiModelType == UiModelType.MotorcycleDSC || UiModelType == UiModelType.Motorcycle4WS;

        /// <summary>
        /// The frame rate the model binds its receiver with.
        /// </summary>
        public EFrameRate FrameRate { get; set; } = EFrameRate.FrameRate11ms;

        /// <summary>
        /// The control that steps through the drive modes.
        /// <summary>
        /// The model's mixes, in the order they are listed and sent to the CP's mix slots.
        /// </summary>
        public List<Mix> Mixes { get; set; } = new List<Mix>();

        /// <summary>
        /// The control that selects the drive mode.
        /// </summary>
        public Trimmer DriveModeOtfButton { get; set; } = Trimmer.None;

        /// <summary>
        /// The control that switches ROSS (reverse override of steering) on; one for the model,
        /// not per drive mode.
        /// </summary>
        public Trimmer RossOtfButton { get; set; } = Trimmer.None;

        public LaunchSettings LaunchSettings { get; set; } = new LaunchSettings();

        public List<VirtualSwitch> VirtualSwitches { get; set; } = new List<VirtualSwitch>();

        /// <summary>
        /// The RPM sensor, and how the roll-out is found: the distance, in millimetres, the model
        /// travels for one turn the sensor counts.
        /// </summary>
        public SensorType SensorType { get; set; } = SensorType.Brushless;

        public RollOutType RollOutType { get; set; } = RollOutType.Magnetic;

        public float RollOut { get; set; } = 25.4f;

        /// <summary>
        /// Show the priority monitor among the dashboard's telemetry pages.
        /// </summary>
        public bool PriorityMonitorEnabled { get; set; }

        public TelemetrySensorSettings TemperatureTelemetrySettings { get; set; } = new TelemetrySensorSettings
        {
            MinValue = TemperatureSensorConfiguration.MinVal,
            MaxValue = (float)TemperatureSensorConfiguration.MaxVal,
        };

        public TelemetrySensorSettings RxVoltageTelemetrySettings { get; set; } = new TelemetrySensorSettings
        {
            MinValue = RxVoltageSensorConfiguration.RXVoltMinVal,
            MaxValue = RxVoltageSensorConfiguration.RXVoltMaxVal,
        };

        public TelemetrySensorSettings FlightPackVoltageTelemetrySettings { get; set; } = new TelemetrySensorSettings
        {
            MinValue = PackVoltageSensorConfiguration.MinVal,
            MaxValue = PackVoltageSensorConfiguration.MaxVal,
        };

        public TelemetryGPSSettings GPSTelemetrySettings { get; set; } = new TelemetryGPSSettings();
        /// <summary>
        /// When the mixing function is on, adds the channel of its aux channel (1 is the first) to
        /// the channels, unless they hold it already; true when it was added.
        /// </summary>
        public static bool TryAddChannel(bool enabled, List<Channel> channels, int auxChannel)
        {
            int servoNumber = auxChannel + 1;
            if (!enabled || auxChannel < 1 || channels.Exists(c => c.ServoNumber == servoNumber))
            {
                return false;
            }
            channels.Add(new Channel { ServoNumber = servoNumber, AuxChannelNumber = auxChannel });
            return true;
        }

        /// <summary>The reverse override of steering is used; its servo is the aux channel RossAuxChannel.</summary>
        public bool RossActive { get; set; }

        public int RossAuxChannel { get; set; }

        /// <summary>The capabilities the model's receiver reported (forward programming), 0 when none.</summary>
        public uint RxCapabilities { get; set; }

        /// <summary>The channels after steering and throttle: the aux channels there are to set up.</summary>
        public int NumAuxSettings() => Math.Max(0, MonitorCount - 2);

        /// <summary>The protocol the receiver is bound with, empty while there is none.</summary>
        [JsonIgnore]
        public string BindTypeString => BindingType == EBindType.Unknown || BindingType == EBindType.Detecting ? string.Empty : BindingType.ToString();

        /// <summary>
        /// The model's receiver sends telemetry: the telemetry screens and pages are offered (the
        /// pages show while telemetry is active).
        /// </summary>
        public bool SupportsTelemetry { get; set; } = true;

        /// <summary>The drive time on this model, as last written through.</summary>
        public TimeSpan ModelDriveTime { get; set; }
    }
}
