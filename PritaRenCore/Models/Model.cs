using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PritaRen.Core.Audio;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// One model's settings as stored and sent to the CP.
    /// </summary>
    public class Model
    {
        public string Name { get; set; }

        /// <summary>
        /// The id the CP uses to match the model to its receiver.
        /// </summary>
        public byte ModelMatch { get; set; }

        public EBindType BindingType { get; set; } = EBindType.Unknown;

        public string ModelColorHex { get; set; } = ThemeColorHelper.GetDefaultModelColorHex();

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
        public int PoleCount { get; set; } = 2;

        /// <summary>
        /// Speak the drive mode's name when it changes.
        /// </summary>
        public bool SpokenDriveModeEnabled { get; set; }

        public List<DriveMode> DriveModes { get; set; } = new List<DriveMode>();

        public int CurrentDriveModeIndex { get; set; }

        /// <summary>
        /// The drive mode in use; an index past the last drive mode selects the last one.
        /// </summary>
        [JsonIgnore]
        public DriveMode CurrentDriveMode =>
            DriveModes.Count == 0 ? null : DriveModes[Math.Clamp(CurrentDriveModeIndex, 0, DriveModes.Count - 1)];

        public TimerSettings Timer1Settings { get; set; } = new TimerSettings();

        public TimerSettings Timer2Settings { get; set; } = new TimerSettings();

        public TimerSettings Timer3Settings { get; set; } = new TimerSettings();

        public TelemFileSettings TelemFileSettings { get; set; } = new TelemFileSettings();

        public RpmTelemetrySettings RpmTelemetrySettings { get; set; } = new RpmTelemetrySettings();

        public AudioEventSettings AudioEventSettings { get; set; } = new AudioEventSettings();
    }
}
