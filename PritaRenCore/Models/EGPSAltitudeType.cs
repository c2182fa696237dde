namespace PritaRen.Core.Models
{
    /// <summary>
    /// How the GPS altitude is shown; the order is the AltitudeType spinner's.
    /// </summary>
    public enum EGPSAltitudeType
    {
        /// <summary>
        /// Height above the first position fixed.
        /// </summary>
        Relative,
        /// <summary>
        /// Height above sea level, as the receiver reports it.
        /// </summary>
        Absolute,
    }
}
