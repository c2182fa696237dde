using System;
using System.Collections.Generic;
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
    public class Model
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

        /// <summary>
        /// The control that clears the telemetry warning showing.
        /// </summary>
        public Trimmer WarningClearButton { get; set; } = Trimmer.None;

        /// <summary>
        /// The dashboard's telemetry gauge panels, in the order they are shown.
        /// </summary>
        public List<TelemetryPanel<SensorGaugeModel>> GaugePanels { get; set; } = new List<TelemetryPanel<SensorGaugeModel>>();
    }
}
