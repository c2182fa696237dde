using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace PritaRen.Core.Audio
{
    /// <summary>
    /// A model's spoken switch reports and telemetry warnings.
    /// </summary>
    public class AudioEventSettings
    {
        public List<SwitchReport> SwitchReports { get; set; } = new List<SwitchReport>();

        public List<TelemetryWarning> TelemetryWarnings { get; set; } = new List<TelemetryWarning>();

        public List<TelemetryWarning> EnabledWarnings()
        {
            return TelemetryWarnings.Where(w => w.Enable).ToList();
        }
    }

    /// <summary>
    /// What is said when a trimmer or button is clicked: for a trimmer, Entries[0] in its own
    /// direction and Entries[1] in the reverse one; for a button, Entries[0].
    /// </summary>
    public class SwitchReport
    {
        /// <summary>
        /// The Trimmer value of the control.
        /// </summary>
        public int EventId { get; set; }

        public bool Enable { get; set; }

        public List<IContent> Entries { get; set; } = new List<IContent>();
    }

    /// <summary>
    /// An alert given when a telemetry reading crosses its threshold. The last three members are
    /// state of the running check and are not stored.
    /// </summary>
    public class TelemetryWarning
    {
        /// <summary>
        /// The TeleAttributes value of the reading.
        /// </summary>
        public int EventId { get; set; }

        public bool Enable { get; set; }

        public IContent Content { get; set; } = new IContent();

        public WarningTrigger Trigger { get; set; } = new WarningTrigger();

        [JsonIgnore]
        public bool IsWarningCleared { get; set; }

        [JsonIgnore]
        public bool PowerOnCheckDone { get; set; }

        /// <summary>
        /// Time of day the warning last fired.
        /// </summary>
        [JsonIgnore]
        public TimeSpan LastTriggeredAt { get; set; }
    }

    /// <summary>
    /// When a warning fires: the reading compared with Threshold (in display units), repeated at
    /// most every RepeatTime seconds; 0 fires once until the reading comes back.
    /// </summary>
    public class WarningTrigger
    {
        public CompareableState ComparableState { get; set; }

        public float Threshold { get; set; }

        public int RepeatTime { get; set; }
    }
}
