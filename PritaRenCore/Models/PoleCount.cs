namespace PritaRen.Core.Models
{
    /// <summary>
    /// Poles of the motor whose RPM the sensor counts. The values are the positions of the
    /// PoleCounts list (2, 4, 6, ... 14 poles).
    /// </summary>
    public enum PoleCount
    {
        TWO,
        FOUR,
        SIX,
        EIGHT,
        TEN,
        TWELVE,
        FOURTEEN,
    }
}
