namespace PritaRen.Core.Models
{
    /// <summary>
    /// The dashboard's temperature gauge: whether it is shown, and its range in degrees.
    /// </summary>
    public class TemperatureTelemetrySettings
    {
        public bool ShowOnDashboard { get; set; } = true;

        public float MinValue { get; set; }

        public float MaxValue { get; set; } = 100;
    }
}
