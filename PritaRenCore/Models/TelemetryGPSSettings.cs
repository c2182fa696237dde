namespace PritaRen.Core.Models
{
    /// <summary>
    /// How a model's GPS telemetry is shown: the unit system and how altitude is counted.
    /// </summary>
    public class TelemetryGPSSettings
    {
        public Units UnitsMode { get; set; } = Units.US;

        public EGPSAltitudeType AltitudeType { get; set; } = EGPSAltitudeType.Relative;
    }
}
