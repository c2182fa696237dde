using System;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Sounds the device can play. AlarmTone is the tone of alerts.
    /// </summary>
    public enum AlertSound
    {
        None = 0,
        Beep,
        Warning,
        Caution,
        StallPreWarning,
        NotUsed,
        FastJetAlert,
        XX_Discrete,
        GForceWarning,
        FastJetRollWarn,
        FastJetRollError,
        FastJetLeftBank,
        FastJetRightBank,
        Notification,
        AlarmTone = Warning,
        STANDARD_DOUBLE = Beep,
    }

    /// <summary>
    /// Tones, vibration and speech. Calls that repeat without end (-1 repeats) return an id that
    /// Cancel stops; the others return -1.
    /// </summary>
    public interface INotificationService
    {
        int PlayTone(AlertSound tone, int numRepeats = 1);

        int Vibrate(int numRepeats, int vibrate);

        void Cancel(int id);

        int SpeakText(string text, double volume);

        /// <summary>
        /// Speaks a timer's time: elapsed or remaining by its type, or that it is over.
        /// </summary>
        int SpeakTime(TimeSpan ts, TimerType timerType, bool isCompleted);
    }
}
