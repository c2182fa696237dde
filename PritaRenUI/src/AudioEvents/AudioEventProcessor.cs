using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Audio;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry.RawPackets;

namespace PritaRen.UI.AudioEvents
{
	/// <summary>
	/// Plays a preconfigured sound or Voice string.
	/// </summary>
	public static class AudioEventProcessor
	{
		private static INotificationService _soundService;
        public static int activeVibratorId { get; set; }

        static AudioEventProcessor() {
            activeVibratorId = -1;
                }

		public static 
			void QueueInAudioEvent(IContent ReportContent)
		{
			// Nothing is played until INotificationService is registered; until then events are
			// silently dropped.
			if (_soundService == null)
			{
				if (!IoC.IsRegistered(typeof(INotificationService)))
				{
					return;
				}

				_soundService = IoC.Resolve<INotificationService>();
			}
            double volume = PritaRen.Core.Globals.SystemVolume;
            // A per-alert volume only scales the system volume when it is between 0 and 1; any
            // other value uses the system volume as it is.
            if (ReportContent.Volume >= 0 && ReportContent.Volume <= 1) {
                volume *= ReportContent.Volume;
                        }
			switch (ReportContent.type)
			{
				case AlertNotificationType.Voice://body = voice string
				{
					VoiceEventProcessor.ProcessVoiceEvent(ReportContent.data, volume);
					break;
				}
				case AlertNotificationType.Tone:
					_soundService.PlayTone(AlertSound.AlarmTone);
					break;
				case AlertNotificationType.Buzz:                    /* Limit vibrator warnings to one at a time, so that we don't keep vibrating while the
					device is sitting face down and no one can cancel it. */
					{
                        // Any running vibration is cancelled before a new one starts, so only one
                        // is ever tracked.
                        if (activeVibratorId != -1) {
                            _soundService.Cancel(activeVibratorId);
                        }
                        activeVibratorId = _soundService.Vibrate(20, 200);
					}
					break;
				case AlertNotificationType.ToneBuzz:
                    if (activeVibratorId != -1) {
                        _soundService.Cancel(activeVibratorId);
                    }
                    _soundService.PlayTone(AlertSound.AlarmTone);
					activeVibratorId = _soundService.Vibrate(20, 200);
					break;
			}
		}
	}
}
