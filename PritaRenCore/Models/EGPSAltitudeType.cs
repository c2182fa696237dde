namespace PritaRen.Core.Models
{
    /// <summary>
    /// How the GPS altitude is shown: relative to where the model started, or above sea level.
    /// The values are the positions of the AltitudeType list.
    /// </summary>
    public enum EGPSAltitudeType
    {
        Relative,
        Absolute,
    }
}
