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

        public void PlayTone(AlertSound tone, int numRepeats)
        {
            Globals.IoC.Resolve<INotificationService>()?.PlayTone(tone, numRepeats);
        }

        /// <summary>
        /// Vibrates numRepeats times for duration milliseconds each.
        /// </summary>
        public void Vibrate(int numRepeats, int duration)
        {
            Globals.IoC.Resolve<INotificationService>()?.Vibrate(numRepeats, duration);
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
            Globals.IoC.Resolve<INotificationService>()?.SpeakText(text, volume * Globals.SystemVolume);
        }
    }
}
