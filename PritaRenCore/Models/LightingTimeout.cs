namespace PritaRen.Core.Models
{
    /// <summary>
    /// How long the flashlight or lightbar stays on. The values are the positions of the
    /// OffAfterTimes list; Never keeps the light on.
    /// </summary>
    public enum LightingTimeout
    {
        Never,
        OneMinute,
        FiveMinutes,
        TenMinutes,
        FifteenMinutes,
        ThirtyMinutes,
        SixtyMinutes,
    }
}
