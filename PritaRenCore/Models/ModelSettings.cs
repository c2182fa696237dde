using System;
using System.Collections.Generic;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// One drive mode of a model.
    /// </summary>
    public class DriveMode
    {
        public string Name { get; set; }

        /// <summary>
        /// Colour of the drive mode's flag, "#RRGGBB".
        /// </summary>
        public string FlagColorHex { get; set; }

        /// <summary>
        /// Position of the drive mode in the drive mode list.
        /// </summary>
        public int SortOrder { get; set; }

        /// <summary>
        /// The aux channels' settings in this drive mode, aux channel 1 first.
        /// </summary>
        public List<AuxSettings> AuxFeatures { get; set; } = new List<AuxSettings>();

        public SteeringSettings Steering { get; set; } = new SteeringSettings();
    }

    /// <summary>
    /// The steering's rate (travel in percent) in a drive mode, and the control that sets it on
    /// the fly.
    /// </summary>
    public class SteeringSettings
    {
        public int Rate { get; set; } = 100;

        public Trimmer RateOtfButton { get; set; } = Trimmer.None;
    }

    /// <summary>
    /// One aux channel's function: the name and abbreviation the user gave it (empty for the
    /// channel's default) and the control that drives it.
    /// </summary>
    public class AuxSettings
    {
        public string Name { get; set; }

        public string Abbr { get; set; }

        public Trimmer InputOtfButton { get; set; } = Trimmer.None;

        /// <summary>
        /// The aux channel (1 is the first) these settings are for.
        /// </summary>
        public int AuxChannelNumber { get; set; }

        /// <summary>
        /// How the channel follows its control.
        /// </summary>
        public TrimmerBehavior TrimmerType { get; set; } = TrimmerBehavior.TRIMMER_POSITION;
    }

    /// <summary>
    /// A run timer of a model: how it counts, for how long, and the control that starts and
    /// pauses it.
    /// </summary>
    public class TimerSettings
    {
        public TimerType Type { get; set; } = TimerType.Descending;

        public TimeSpan Duration { get; set; } = TimeSpan.FromMinutes(5);

        public Trimmer OtfButton { get; set; } = Trimmer.None;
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
    public class TxBattAlarmInfo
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
