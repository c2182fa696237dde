// Stand-in for the Android host (Mono.Android): Android.Media and Android.Speech.Tts.
using System.Collections.Generic;

namespace Android.Media
{
    /// <summary>
    /// Nothing is played here: each sound played, phrase spoken and vibration is added to this
    /// record, in order ("play raw/beep", "speak Time remaining", "vibrate 200").
    /// </summary>
    public static class PlaybackLog
    {
        private static readonly List<string> _entries = new List<string>();

        public static IReadOnlyList<string> Entries
        {
            get
            {
                lock (_entries)
                    return _entries.ToArray();
            }
        }

        public static void Clear()
        {
            lock (_entries)
                _entries.Clear();
        }

        internal static void Add(string entry)
        {
            lock (_entries)
                _entries.Add(entry);
        }
    }

    public enum Stream
    {
        Notification = 5,
    }

    public enum AudioUsageKind
    {
        Notification = 5,
    }

    public class AudioAttributes : Java.Lang.Object
    {
        private AudioAttributes()
        {
        }

        public class Builder : Java.Lang.Object
        {
            public Builder SetUsage(AudioUsageKind usage) => this;

            public AudioAttributes Build() => new AudioAttributes();
        }
    }

    public class MediaPlayer : Java.Lang.Object
    {
        private string _source;

        public bool Looping { get; set; }

        public void SetAudioStreamType(Stream streamType)
        {
        }

        public void SetVolume(float leftVolume, float rightVolume)
        {
        }

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
        {
            _source = fd.Name;
        }

        public void Prepare()
        {
        }

        public void Start()
        {
            PlaybackLog.Add($"play {_source}" + (Looping ? " (looping)" : ""));
        }

        public void Stop()
        {
        }
    }

    public class SoundPool : Java.Lang.Object
    {
        private readonly List<string> _samples = new List<string>();
        private IOnLoadCompleteListener _listener;
        private int _streams;

        private SoundPool()
        {
        }

        public interface IOnLoadCompleteListener
        {
            void OnLoadComplete(SoundPool soundPool, int sampleId, int status);
        }

        public void SetOnLoadCompleteListener(IOnLoadCompleteListener listener)
        {
            _listener = listener;
        }

        /// <summary>Loads a raw resource; the listener hears of it from the main loop.</summary>
        public int Load(Android.Content.Context context, int resId, int priority)
        {
            int sampleId;
            lock (_samples)
            {
                _samples.Add(context.Resources.ResourceName(resId));
                sampleId = _samples.Count;
            }
            Android.OS.Looper.MainLooper.Post(() => _listener?.OnLoadComplete(this, sampleId, 0), 0);
            return sampleId;
        }

        /// <summary>Returns the stream id, or 0 when the sample is not loaded.</summary>
        public int Play(int soundId, float leftVolume, float rightVolume, int priority, int loop, float rate)
        {
            // The volumes, loop count and rate are ignored: a looping play is logged once, like a
            // single play, where Android repeats the sample.
            string name;
            lock (_samples)
            {
                if (soundId < 1 || soundId > _samples.Count)
                    return 0;
                name = _samples[soundId - 1];
            }
            PlaybackLog.Add($"play {name}");
            return System.Threading.Interlocked.Increment(ref _streams);
        }

        public void Release()
        {
            lock (_samples)
                _samples.Clear();
        }

        public class Builder : Java.Lang.Object
        {
            public Builder SetMaxStreams(int maxStreams) => this;

            public Builder SetAudioAttributes(AudioAttributes attributes) => this;

            public SoundPool Build() => new SoundPool();
        }
    }
}

namespace Android.Speech.Tts
{
    public enum OperationResult
    {
        Error = -1,
        Success = 0,
    }

    public enum QueueMode
    {
        Flush = 0,
    }

    /// <summary>Speaks nothing: each phrase is added to the playback record.</summary>
    public class TextToSpeech : Java.Lang.Object
    {
        /// <summary>The engine is ready at once; the listener hears so from the main loop.</summary>
        public TextToSpeech(Android.Content.Context context, IOnInitListener listener)
        {
            Android.OS.Looper.MainLooper.Post(() => listener?.OnInit(OperationResult.Success), 0);
        }

        public interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }

        /// <summary>
        /// The queue mode, parameters and utterance id are ignored and the phrase is logged at
        /// once; Android queues it and speaks it later.
        /// </summary>
        public OperationResult Speak(string text, QueueMode queueMode, Android.OS.Bundle parameters, string utteranceId)
        {
            Android.Media.PlaybackLog.Add($"speak {text}");
            return OperationResult.Success;
        }

        public void Shutdown()
        {
        }
    }
}
