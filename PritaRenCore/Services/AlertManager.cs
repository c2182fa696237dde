namespace PritaRen.Core.Services
{
    /// <summary>
    /// Gives the alerts of the app's own events through the INotificationService, once one is
    /// registered.
    /// </summary>
    public class AlertManager
    {
        private INotificationService _notificationService;

        /// <summary>The service the alerts go through; until one is set, the registered one.</summary>
        public void SetNotificationService(INotificationService service) => _notificationService = service;

        private INotificationService Notifications => _notificationService ?? Globals.IoC.Resolve<INotificationService>();

        /// <summary>
        /// A timer reached its duration: the notification tone, then the time it ran, spoken.
        /// </summary>
        public void TimerCompleted(ITimer timer)
        {
            var notifications = Notifications;
            if (notifications == null)
            {
                return;
            }
            notifications.PlayTone(AlertSound.Notification);
            notifications.SpeakTime(timer.Duration, timer.Type, true);
        }

        public void PlayTone(AlertSound tone, int numRepeats)
        {
            Notifications?.PlayTone(tone, numRepeats);
        }

        /// <summary>
        /// Vibrates numRepeats times for duration milliseconds each.
        /// </summary>
        public void Vibrate(int numRepeats, int duration)
        {
            Notifications?.Vibrate(numRepeats, duration);
        }

        public void PlayToneAndVibrate(AlertSound tone, int numRepeats, int duration)
        {
            PlayTone(tone, numRepeats);
            Vibrate(numRepeats, duration);
        }

        /// <summary>
        /// Speaks the text at volume (0 to 1) of the system volume.
        /// </summary>
        public void PlayVoice(string text, double volume)
        {
            Notifications?.SpeakText(text, volume * Globals.SystemVolume);
        }
    }
}
