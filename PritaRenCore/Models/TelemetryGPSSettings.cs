namespace PritaRen.Core.Models
{
    /// <summary>
    /// The units the GPS readings are shown in, and how the altitude is shown.
    /// </summary>
    public class TelemetryGPSSettings
    {
        public Units UnitsMode { get; set; } = Units.US;

        public EGPSAltitudeType AltitudeType { get; set; } = EGPSAltitudeType.Relative;
    }
}
