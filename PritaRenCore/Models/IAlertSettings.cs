namespace PritaRen.Core.Models
{
    /// <summary>
    /// An alert of the model as the alerts screen sets it: whether it is given, how, and the
    /// control it belongs to.
    /// </summary>
    public interface IAlertSettings
    {
        bool Enabled { get; set; }

        AlertNotificationType Notification { get; set; }

        Trimmer OtfButton { get; set; }
    }
}
