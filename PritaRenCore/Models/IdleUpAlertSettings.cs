namespace PritaRen.Core.Models
{
    /// <summary>
    /// The alert a piston-engined model gives while its idle-up is on, and the control that
    /// switches the idle-up.
    /// </summary>
    public class IdleUpAlertSettings : IAlertSettings
    {
        public bool Enabled { get; set; }

        public AlertNotificationType Notification { get; set; } = AlertNotificationType.Voice;

        public Trimmer OtfButton { get; set; } = Trimmer.None;
    }
}
