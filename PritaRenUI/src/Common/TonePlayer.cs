/*
 * Plays alert feedback as SoundPool tones, vibration and text-to-speech phrases behind
 * INotificationService. ResetContext must run first, either through the context constructor or
 * directly. It loads the tone table and localized phrases, rebuilds the SoundPool and preloads
 * every tone, starts a looping silent MediaPlayer, gets the Vibrator, and creates a TextToSpeech
 * engine whose OnInit callback confirms or clears readiness. A request with numRepeats -1 loops on
 * a background task that is stored in _loopedTasks under a returned id, and Cancel stops it by
 * that id. Finite requests return -1. Each speak method builds its text from _text and speaks it
 * with Flush, which cuts off any phrase still playing.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Speech.Tts;
using static Android.Speech.Tts.TextToSpeech;
using System.Collections.Generic;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.UI.Common;
using Android;

namespace PritaRen.UI.Common
{
    internal class TonePlayer : Java.Lang.Object,
                                IOnInitListener, SoundPool.IOnLoadCompleteListener, INotificationService
    {
        /// <summary>
        /// Obtained in ResetContext and called from background tasks as well as the caller's
        /// thread.
        /// </summary>
        private Vibrator _vibrator;
        private TextToSpeech _tts;
        private SoundPool _soundPool;
        private Context _context;
        private Resources _resources;
        private MediaPlayer _silentPlayer;

        /// <summary>
        /// Each row pairs an AlertSound value with a raw resource id. Several alerts share one
        /// resource; Warning, Caution and GForceWarning, for example, all use the same file.
        /// </summary>
        private int[,] _soundIds;

        /// <summary>
        /// Set true as soon as an engine is created, before OnInit confirms it. OnInit clears it on
        /// failure, and the speak methods then create a new engine if MAX_INIT_RETRIES allows.
        /// </summary>
        private bool _ttsInited;

        /// <summary>
        /// Maps each alert to the sample id returned by SoundPool.Load. PlaySound indexes it
        /// directly, so an alert missing from _soundIds throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<AlertSound, int> _soundsNew = new Dictionary<AlertSound, int>();
        /// <summary>
        /// Localized phrases keyed by the constants below. SpeakAlert and SpeakValue also build
        /// keys from a VoiceAlertType name, so only names whose keys GetSpeechStrings stored will
        /// resolve.
        /// </summary>
        private readonly Dictionary<string, string> _text = new Dictionary<string, string>();

        private static readonly string _TIME_REMAINING = "Time_Remaining";
        private static readonly string _TIME_EXCEEDED = "Time_Exceeded";
        private static readonly string _TIME_ELAPSED = "Time_Elapsed";
        private static readonly string _TIME_AND = "Time_And";

        private static readonly string _TIME_HOURS = "Time_Hours";
        private static readonly string _TIME_HOUR = "Time_Hour";

        private static readonly string _TIME_MINUTES = "Time_Minutes";
        private static readonly string _TIME_MINUTE = "Time_Minute";

        private static readonly string _TIME_SECONDS = "Time_Seconds";
        private static readonly string _TIME_SECOND = "Time_Second";

        /// <summary>
        /// Suffix appended to a VoiceAlertType name to form a _text key, for example "IdleUp" plus
        /// this gives "IdleUp_Threshold_Exceeded".
        /// </summary>
        private static readonly string _EXCEEDED = "_Threshold_Exceeded";
        private static readonly string _IDLE_UP_EXCEEDED = "IdleUp_Threshold_Exceeded";
        private static readonly string _TIMER_THRESHOLD_EXCEEDED = "Timer_Threshold_Exceeded";

        /// <summary>
        /// With a value of 1, the engine is recreated once after it stops being ready. The three
        /// speak methods share _initRetries, and ResetContext does not reset it.
        /// </summary>
        private const int MAX_INIT_RETRIES = 1;
        private int _initRetries;


        #region Object Overrides
        /// <summary>
        /// Leaves every field null, so ResetContext must be called before any play, vibrate or
        /// speak method.
        /// </summary>
        public TonePlayer()
        {
        }

        public TonePlayer(Context context)
        {
            ResetContext(context);
        }

        /// <summary>
        /// _resources and _context are assigned before InitResources because the methods it calls
        /// read both fields. Any earlier engine is shut down before its replacement is created.
        /// </summary>
        public void ResetContext(Context context)
        {
            SollazaLogger.WriteLine("TonePlayer(): ResetContext");

            _resources = context.Resources;
            _context = context;
            InitResources(context);
            _vibrator = (Vibrator)context.GetSystemService(Context.VibratorService);

            if (_tts != null)
            {
                _tts.Shutdown();
            }

            _tts = new TextToSpeech(context, this);
            _ttsInited = true;

            // Stores the context's handle in the Handle property declared below, which hides the
            // base Java.Lang.Object.Handle.
            Handle = context.Handle;
        }

        /// <summary>
        /// Clears _ttsInited, so a later speak call builds a new engine only if _initRetries is
        /// still below MAX_INIT_RETRIES.
        /// </summary>
        public void Shutdown()
        {
            if (_tts != null)
            {
                _tts.Shutdown();
                _tts = null;
                _ttsInited = false;
            }
        }

        /// <summary>
        /// Constructor that the Android binding runtime uses to wrap an existing Java instance. It
        /// leaves every managed field unset.
        /// </summary>
        public TonePlayer(IntPtr ptr, JniHandleOwnership owner) : base(ptr, owner)
        {
        }

        public new IntPtr Handle { get; private set; }
        #endregion

        #region Public Methods
        #region Init Methods

        /// <summary>
        /// The steps run in order. The tone table must exist before loading, and the pool must be
        /// rebuilt before samples go into it, because MakeSoundPool releases the old pool and its
        /// sample ids.
        /// </summary>
        private void InitResources(Context context)
        {
            GetSoundResources();
            GetSpeechStrings();
            MakeSoundPool();
            AddSoundsToSoundPool();

            OnStart();
        }

        /// <summary>
        /// Replaces any running silent player with a new looping one on the notification stream. If
        /// CreateMediaPlayer returns null, nothing loops.
        /// </summary>
        internal void OnStart()
        {
            _silentPlayer?.Stop();
            _silentPlayer = CreateMediaPlayer(Resource.Raw.silence2);
            if (_silentPlayer != null)
            {
                _silentPlayer.Looping = true;
                _silentPlayer.Start();
            }
        }

        /// <summary>
        /// Stops only the loop. OnStart builds a fresh player rather than restarting this one.
        /// </summary>
        internal void OnStop()
        {
            _silentPlayer?.Stop();
        }

        private void AddSoundsToSoundPool()
        {
            //We add all the sounds to the soundPool right away so we don't have to wait for them to load when we go to play them
            for (int id = 0; id <= _soundIds.GetUpperBound(0); id++)
            {
                // GetUpperBound(0) is the last row index, 12 for the 13 rows, so every row is
                // loaded. Load returns the sample id immediately and decodes in the background.
                // Entries from a previous pool are overwritten here.
                _soundsNew[(AlertSound)_soundIds[id, 0]] = _soundPool.Load(_context, _soundIds[id, 1], 1);
            }
        }

        /// <summary>
        /// Prepares synchronously on the notification stream at full volume. If setting the source
        /// or preparing throws, the exception is logged and null is returned.
        /// </summary>
        private MediaPlayer CreateMediaPlayer(int soundId)
        {
            AssetFileDescriptor fd = _resources.OpenRawResourceFd(soundId);
            MediaPlayer player = new MediaPlayer();
            player.SetAudioStreamType(global::Android.Media.Stream.Notification);
            player.SetVolume(1, 1);

            try
            {
                player.SetDataSource(fd.FileDescriptor, fd.StartOffset, fd.Length);
                player.Prepare();
            }
            catch (Exception ex)
            {
                SollazaLogger.WriteLine(ex.Message);
                return null;
            }

            return player;
        }

        /// <summary>
        /// At most two samples sound at once, and a further Play makes SoundPool stop one of the
        /// running streams. Every Play here uses priority 0.
        /// </summary>
        private void MakeSoundPool()
        {
            if (_soundPool != null)
            {
                _soundPool.Release();
                _soundPool = null;
            }

            var builder = new SoundPool.Builder();
            builder.SetMaxStreams(2);
            AudioAttributes attrs = new AudioAttributes.Builder().SetUsage(AudioUsageKind.Notification).Build();
            builder.SetAudioAttributes(attrs);
            _soundPool = builder.Build();
            _soundPool.SetOnLoadCompleteListener(this);
        }

        private void GetSoundResources()
        {
            // The table is built once and reused by later ResetContext calls. Its resource ids are
            // compiled constants, so it stays valid across contexts.
            if (_soundIds == null)
            {
                _soundIds = new int[,] {
                { (int)AlertSound.Beep,                     Resource.Raw.beep},
                { (int)AlertSound.Warning,                  Resource.Raw.FREQ_2K4},
                { (int)AlertSound.Caution,                  Resource.Raw.FREQ_2K4},
                { (int)AlertSound.StallPreWarning,          Resource.Raw.FREQ_3K1},
                { (int)AlertSound.NotUsed,                  Resource.Raw.FREQ_2K9},

				{ (int)AlertSound.FastJetAlert,             Resource.Raw.FREQ_K471},
                { (int)AlertSound.XX_Discrete,              Resource.Raw.FREQ_K117},

                { (int)AlertSound.GForceWarning,            Resource.Raw.FREQ_2K4},

                { (int)AlertSound.FastJetRollWarn,          Resource.Raw.FREQ_2K9},
                { (int)AlertSound.FastJetRollError,         Resource.Raw.FREQ_2K9},
                { (int)AlertSound.FastJetLeftBank,  		Resource.Raw.FREQ_1K9},
                { (int)AlertSound.FastJetRightBank,  		Resource.Raw.FREQ_3K1},

                { (int)AlertSound.Notification,             Resource.Raw.FREQ_3K1},
            };
            }
        }

        /// <summary>
        /// No action is taken. Playback never waits for a load to finish.
        /// </summary>
        public void OnLoadComplete(SoundPool soundPool, int sampleId, int status)
        {
        }

        /// <summary>
        /// Runs on every ResetContext, so the phrases come from the current context's resources.
        /// </summary>
        private void GetSpeechStrings()
        {
            _text[_TIME_REMAINING] = _resources.GetString(Resource.String.VoiceAlertTimeRemaining);
            _text[_TIME_EXCEEDED] = _resources.GetString(Resource.String.VoiceAlertTimeExceeded);
            _text[_TIME_ELAPSED] = _resources.GetString(Resource.String.VoiceAlertTimeElapsed);
            _text[_TIME_AND] = _resources.GetString(Resource.String.VoiceAlertTimeAnd);

            _text[_TIME_HOURS] = _resources.GetString(Resource.String.VoiceAlertTimeHours);
            _text[_TIME_HOUR] = _resources.GetString(Resource.String.VoiceAlertTimeHour);

            _text[_TIME_MINUTES] = _resources.GetString(Resource.String.VoiceAlertTimeMinutes);
            _text[_TIME_MINUTE] = _resources.GetString(Resource.String.VoiceAlertTimeMinute);

            _text[_TIME_SECONDS] = _resources.GetString(Resource.String.VoiceAlertTimeSeconds);
            _text[_TIME_SECOND] = _resources.GetString(Resource.String.VoiceAlertTimeSecond);

            _text[_IDLE_UP_EXCEEDED] = _resources.GetString(Resource.String.VoiceAlertIdleUp);
            // The timer threshold key reuses the elapsed-time phrase.
            _text[_TIMER_THRESHOLD_EXCEEDED] = _resources.GetString(Resource.String.VoiceAlertTimeElapsed);
        }
        #endregion

        #region Vibrate
        /// <summary>
        /// Holds the task and its cancellation source for each looping request (numRepeats -1),
        /// keyed by the id handed to the caller.
        /// </summary>
        private readonly Dictionary<int, Tuple<Task, System.Threading.CancellationTokenSource>> _loopedTasks = new Dictionary<int, Tuple<Task, System.Threading.CancellationTokenSource>>();
        /// <summary>
        /// Ids start at 0 and only increase, so a cancelled id is never handed out again.
        /// </summary>
        private int _nextLoopId;

        /// <summary>
        /// Signals the loop and forgets the id. The loop notices at its next check, so a pulse or
        /// tone already started still finishes. An unknown id, including -1, does nothing.
        /// </summary>
        public void Cancel(int ID)
        {
            if (_loopedTasks.ContainsKey(ID))
            {
                _loopedTasks[ID].Item2.Cancel();
                _loopedTasks.Remove(ID);
            }
        }


        /// <summary>
        /// numRepeats 0 stops the vibrator. -1 pulses until cancelled. A positive n gives n+1
        /// pulses, unlike PlayTone, whose count is the total. For example, numRepeats 2 with
        /// vibrate 200 pulses at about 0, 200 and 400 ms. Only -1 returns a usable id.
        /// </summary>
        public int Vibrate(int numRepeats, int vibrate)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var ct = cts.Token;

            Task vibrateTask = Task.Factory.StartNew(() =>
            {
                if (numRepeats == 0)
                {
                    _vibrator.Cancel();
                    return;
                }
                else if (numRepeats == -1)
                {
                    _vibrator.Vibrate(vibrate);
                    while (!ct.IsCancellationRequested)
                    {
                        // The wait equals the pulse length, so the pulses run back to back.
                        Task.Delay(vibrate).Wait();
                        _vibrator.Vibrate(vibrate);
                    }

                    return;
                }

                _vibrator.Vibrate(vibrate);

                for (int n = 0; n < numRepeats; n++)
                {
                    Task.Delay(vibrate).Wait();
                    _vibrator.Vibrate(vibrate);
                }

                return;

            }, ct);

            int ID = -1;
            if (numRepeats == -1)
            {
                ID = _nextLoopId++;
                _loopedTasks[ID] = new Tuple<Task, System.Threading.CancellationTokenSource>(vibrateTask, cts);
            }

            return ID;
        }
        #endregion

        #region SoundPool
        /// <summary>
        /// -1 repeats the tone once a second on a background task until cancelled. Otherwise the
        /// tone plays numRepeats times, 140 ms apart, on the caller's thread, which is blocked
        /// meanwhile. For example, 3 plays at 0, 140 and 280 ms. A value of 0, or any other value
        /// below 1 except -1, still plays once.
        /// </summary>
        public int PlayTone(AlertSound tone, int numRepeats = 1)
        {
            int ID = -1;
            if (tone == AlertSound.None)
            {
                // No sound
                return ID;

            }
            else if (numRepeats == -1)
            {
                var cts = new System.Threading.CancellationTokenSource();
                var ct = cts.Token;

                Task soundTask = Task.Factory.StartNew(() =>
                {
                    while (!ct.IsCancellationRequested)
                    {
                        PlaySound(tone);
                        Task.Delay(1000).Wait();
                    }
                    return;
                }, ct);

                ID = _nextLoopId++;
                _loopedTasks[ID] = new Tuple<Task, System.Threading.CancellationTokenSource>(soundTask, cts);
            }
            else
            {
                PlaySound(tone);

                for (int n = 0; n < numRepeats - 1; n++)
                {
                    Task.Delay(140).Wait();
                    PlaySound(tone);
                }
            }

            return ID;
        }

        public int PlayTone(string sound, int repeat)
        {
            return -1;
        }

        private void PlaySound(AlertSound tone)
        {
            // Plays the sample once (loop 0) at full volume on both channels, priority 0 and
            // normal rate. The dictionary lookup throws for a tone not in the table, such as None.
            _ = _soundPool.Play(_soundsNew[tone], 1, 1, 0, 0, 1);
        }
        #endregion

        /// <summary>
        /// Always runs on a background task, pairing a pulse with each tone. -1 repeats every 1000
        /// ms until cancelled. Otherwise there are numRepeats pairs 100 ms apart, and a value below
        /// 2 gives a single pair.
        /// </summary>
        public int PlayToneAndVibrate(AlertSound tone, int numRepeats, int vibrate)
        {
            if (tone == AlertSound.None)
            {
                // No sound
                return -1;
            }

            var cts = new System.Threading.CancellationTokenSource();
            var ct = cts.Token;
            Task audioTask = Task.Factory.StartNew(() =>
            {
                if (numRepeats == -1)
                {
                    while (!ct.IsCancellationRequested)
                    {
                        _vibrator.Vibrate(vibrate);
                        PlaySound(tone);
                        Task.Delay(1000).Wait();
                    }
                    return;
                }

                _vibrator.Vibrate(vibrate);
                _soundPool.Play(_soundsNew[tone], 1, 1, 0, 0, 1);

                for (int n = 0; n < numRepeats - 1; n++)
                {
                    Task.Delay(100).Wait();
                    _vibrator.Vibrate(vibrate);
                    PlaySound(tone);
                }

                return;

            }, ct);

            int ID = -1;
            if (numRepeats == -1)
            {
                ID = _nextLoopId++;
                _loopedTasks[ID] = new Tuple<Task, System.Threading.CancellationTokenSource>(audioTask, cts);
            }

            return ID;
        }

        /// <summary>
        /// Returns -1 whether or not anything is spoken. The phrase is built and spoken on a
        /// background task.
        /// </summary>
        public int SpeakTime(TimeSpan ts, TimerType timerType, bool isCompleted)
        {
            if (!_ttsInited)
            {
                // Once the single retry is used up, speech stops silently until the flag is set
                // true again.
                if (_initRetries >= MAX_INIT_RETRIES)
                {
                    return -1;
                }

                _initRetries++;
                _tts = new TextToSpeech(_context, this);
                // Set before OnInit reports, so speech is attempted right away. A failed init
                // clears the flag again.
                _ttsInited = true;
            }

            Task.Factory.StartNew(() =>
            {
                string theString = BuildTimeSpeechString(ts, timerType, isCompleted);

                _tts.Speak(theString, QueueMode.Flush, null, null);
                return;
            });

            return -1;
        }

        /// <summary>
        /// The prefix is "exceeded" when completed, "elapsed" for TIMER_SIMPLE_UP, and otherwise
        /// "remaining". Only the Hours, Minutes and Seconds components are spoken, so 25 hours
        /// reads as 1 hour. For example, 1:02:05 counting down gives remaining + " 1 hour and 2
        /// minutes and 5 seconds".
        /// </summary>
        private string BuildTimeSpeechString(TimeSpan ts, TimerType timerType, bool isCompleted)
        {
            string theText = "";

            // First check for time ups
            if (isCompleted)
            {
                theText = _text[_TIME_EXCEEDED];
            }
            else
            {
                // not timed up... it is still just timing; mark elapsed or mark remaining
                if (timerType == TimerType.TIMER_SIMPLE_UP)
                {
                    //Elapsed
                    theText = _text[_TIME_ELAPSED];
                }
                else
                {
                    //Remaining
                    theText = _text[_TIME_REMAINING];
                }
            }

            // add in the time string
            string timeStr = "";
            // Hours must come before minutes and seconds, because each part adds "and" on the
            // assumption that later parts follow. For 1:00:05, hours adds " 1 hour and", minutes
            // adds nothing, and seconds adds " 5 seconds".
            AppendHoursSpeechString(ts, ref timeStr);
            AppendMinutesSpeechString(ts, ref timeStr);
            AppendSecondsSpeechString(ts, ref timeStr);
            // Zero and negative spans have no positive component, so they produce " 0 seconds".
            if (timeStr.Length == 0)
            {
                timeStr = " 0 " + _text[_TIME_SECONDS];
            }

            // append them together and return the combined string
            return theText + timeStr;
        }

        private void AppendSecondsSpeechString(TimeSpan ts, ref string theText)
        {
            // The singular phrase is used only for exactly 1.
            if (ts.Seconds > 0)
            {
                theText += (" " + ts.Seconds.ToString() + " " + (ts.Seconds == 1 ? _text[_TIME_SECOND] : _text[_TIME_SECONDS]));
            }
        }

        private void AppendHoursSpeechString(TimeSpan ts, ref string theText)
        {
            if (ts.Hours > 0)
            {
                theText += (" " + ts.Hours.ToString() + " " + (ts.Hours == 1 ? _text[_TIME_HOUR] : _text[_TIME_HOURS]));
                // "and" is added only when a nonzero minute or second will follow.
                if (ts.Minutes > 0 || ts.Seconds > 0)
                {
                    theText += (" " + _text[_TIME_AND]);
                }
            }
        }

        private void AppendMinutesSpeechString(TimeSpan ts, ref string theText)
        {
            if (ts.Minutes > 0)
            {
                theText += (" " + ts.Minutes.ToString() + " " + (ts.Minutes == 1 ? _text[_TIME_MINUTE] : _text[_TIME_MINUTES]));
                if (ts.Seconds > 0)
                {
                    theText += (" " + _text[_TIME_AND]);
                }
            }
        }

        public int SpeakValue(VoiceAlertType type, float value)
        {
            // The text key is the type name plus the suffix, as for SpeakAlert. The value is
            // rounded to a whole number with group separators, for example 1234.6 gives "1,235".
            string text = string.Format(GetValueFormatString(type), _text[type.ToString() + _EXCEEDED], value);
            // A missing key throws on the caller's thread here, whereas SpeakAlert checks the key
            // first. SpeakText does not read the -1 volume.
            return SpeakText(text, -1);
        }

        /// <summary>
        /// The volume parameter is not used. Speech starts on a background task, and -1 is always
        /// returned.
        /// </summary>
        public int SpeakText(string text, double volume)
        {
            if (!_ttsInited)
            {
                if (_initRetries >= MAX_INIT_RETRIES)
                {
                    return -1;
                }

                _initRetries++;
                _tts = new TextToSpeech(_context, this);
                _ttsInited = true;
            }

            Task task = Task.Factory.StartNew(() =>
            {
                _tts.Speak(text, QueueMode.Flush, null, null);
                return;
            });

            return -1;
        }

        private static string GetValueFormatString(VoiceAlertType type)
        {
            return "{0} {1:N0}";
        }

        /// <summary>
        /// numRepeats is the total number of utterances, spaced 2 s apart. Because each uses Flush,
        /// a phrase longer than 2 s is cut off by the next. An unknown key is only logged.
        /// </summary>
        public int SpeakAlert(VoiceAlertType type, TimerAlertType timerType, int numRepeats)
        {
            if (!_ttsInited)
            {
                if (_initRetries >= MAX_INIT_RETRIES)
                {
                    return -1;
                }

                _initRetries++;
                _tts = new TextToSpeech(_context, this);
                _ttsInited = true;
            }

            Task task = Task.Factory.StartNew(() =>
            {
                // The alert text key is the type name plus a suffix. The idle-up timer case uses
                // the idle-up key instead.
                string suffix = _EXCEEDED;
                if (type == VoiceAlertType.TimerAlert && timerType == TimerAlertType.TIMER_TIMEUP_IDLEUP)
                {
                    // Uniquely different
                    suffix = "";
                }

                // An empty suffix marks the idle-up case.
                string theString = suffix.Length == 0 ? _IDLE_UP_EXCEEDED : type.ToString() + suffix;
                if (_text.ContainsKey(theString))
                {
                    _tts.Speak(_text[theString], QueueMode.Flush, null, null);

                    for (int n = 0; n < numRepeats - 1; n++)
                    {
                        Task.Delay(2000).Wait();
                        _tts.Speak(_text[theString], QueueMode.Flush, null, null);
                    }
                }
                else
                {
                    SollazaLogger.WriteLine("ERROR: Unknown Alert Text: " + theString);
                }

                return;
            });

            return -1;
        }

        public void OnUtteranceCompleted(string utteranceId)
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// TextToSpeech calls this after construction. On failure the cleared flag lets the next
        /// speak call rebuild the engine once.
        /// </summary>
        public void OnInit([GeneratedEnum] OperationResult status)
        {
            if (status == OperationResult.Success)
            {
                _ttsInited = true;

                // after init... send a blank to the tts...
                // the first utterance in TTS is always messed up and
                // seems to create a click right after notification beep
                // so throw out a blank first
                _tts.Speak(" ", QueueMode.Flush, null, null);
            }
            else
            {
                SollazaLogger.WriteLine($"ERROR!!!: TTS not initialized properly. status = {status}");
                _ttsInited = false;
            }
        }
        #endregion
    }


}
