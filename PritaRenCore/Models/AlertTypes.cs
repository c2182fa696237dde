namespace PritaRen.Core.Models
{
    /// <summary>
    /// How an alert is given; the values are the positions of the alert type lists.
    /// </summary>
    public enum AlertNotificationType
    {
        None = 0,
        Tone = 1,
        Buzz = 2,
        ToneBuzz = 3,
        Voice = 4,

        Vibrate = Buzz,
        Both = ToneBuzz,
        /// <summary>
        /// The alert's message, spoken.
        /// </summary>
        Message = Voice,
    }

    /// <summary>
    /// Alerts that are spoken; the name, with a suffix, keys the spoken text.
    /// </summary>
    public enum VoiceAlertType
    {
        IdleUp,
        Timer,
        TimerAlert,
    }

    /// <summary>
    /// What a timer alert is about.
    /// </summary>
    public enum TimerAlertType
    {
        TIMER_TIMEUP,
        TIMER_TIMEUP_IDLEUP,
    }

    /// <summary>
    /// How a run timer counts: up from zero, down from its duration, or down over and over.
    /// </summary>
    public enum TimerType
    {
        Ascending = 0,
        TIMER_SIMPLE_UP = Ascending,
        Descending = 1,
        Repeating = 2,
    }

    public enum Units
    {
        Metric = 0,
        US = 1,
        Imperial = US,
    }
}
