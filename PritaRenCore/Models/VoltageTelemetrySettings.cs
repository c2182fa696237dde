namespace PritaRen.Core.Models
{
    /// <summary>
    /// A dashboard voltage gauge (receiver or flight pack): whether it is shown, and its range in
    /// volts.
    /// </summary>
    public class VoltageTelemetrySettings
    {
        public bool ShowOnDashboard { get; set; } = true;

        public float MinValue { get; set; }

        public float MaxValue { get; set; } = 10;
    }
}
