namespace PritaRen.Core.Services
{
    /// <summary>
    /// Gives the alerts of the app's own events through the INotificationService, once one is
    /// registered.
    /// </summary>
    public class AlertManager
    {
        /// <summary>
        /// A timer reached its duration: the notification tone, then the time it ran, spoken.
        /// </summary>
        public void TimerCompleted(ITimer timer)
        {
            var notifications = Globals.IoC.Resolve<INotificationService>();
            if (notifications == null)
            {
                return;
            }
            notifications.PlayTone(AlertSound.Notification);
            notifications.SpeakTime(timer.Duration, timer.Type, true);
        }
    }
}
