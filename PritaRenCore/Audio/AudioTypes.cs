using PritaRen.Core.Models;

namespace PritaRen.Core.Audio
{
    /// <summary>
    /// One alert to play: how it is given (type) and, for spoken alerts, the text with its
    /// $macros (data).
    /// </summary>
    public class IContent
    {
        public AlertNotificationType type { get; set; }

        public string data { get; set; }

        /// <summary>
        /// Scales the system volume when between 0 and 1; any other value, as by default, plays
        /// at the system volume.
        /// </summary>
        public double Volume { get; set; } = -1;
    }

    /// <summary>
    /// Alert types as audio events name them.
    /// </summary>
    public static class AudioEventType
    {
        /// <summary>
        /// An alert that gives nothing.
        /// </summary>
        public const AlertNotificationType None = AlertNotificationType.None;
    }

    /// <summary>
    /// How a reading is compared with a warning's threshold. The upper-case names are the same
    /// values as the others.
    /// </summary>
    public enum CompareableState
    {
        NONE = 0,
        GreaterThan = 1,
        LessThan = 2,
        Equals = 3,
        GREATER_THAN = GreaterThan,
        LESS_THAN = LessThan,
    }
}
