namespace PritaRen.Core.Services
{
    /// <summary>
    /// When a light switches itself off, in the order of the OffAfterTimes array.
    /// </summary>
    public enum LightingTimeout
    {
        Never = 0,
        OneMinute = 1,
        FiveMinutes = 2,
        TenMinutes = 3,
        FifteenMinutes = 4,
        ThirtyMinutes = 5,
        SixtyMinutes = 6,
    }
}
