// Stand-in for the Android host (Mono.Android): Android.OS.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    /// <summary>
    /// The one main loop: a queue of callbacks with due times, run on the main thread, the
    /// thread that runs the loop (the host). Any thread may post to it.
    /// </summary>
    public sealed class Looper : Java.Lang.Object
    {
        private readonly object _lock = new object();
        private readonly List<(long Due, long Seq, Action Action)> _queue = new List<(long, long, Action)>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private long _seq;
        private System.Threading.Thread _thread;

        private Looper()
        {
        }

        public static Looper MainLooper { get; } = new Looper();

        /// <summary>
        /// Host hook: the calling thread becomes the main thread, with the main loop as its
        /// SynchronizationContext.
        /// </summary>
        public static void PrepareMainLooper()
        {
            MainLooper._thread = System.Threading.Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(Android.App.Application.SynchronizationContext);
        }

        internal bool IsCurrentThread => System.Threading.Thread.CurrentThread == _thread;

        /// <summary>The thread the loop runs on.</summary>
        public Java.Lang.Thread Thread => Java.Lang.Thread.Of(_thread);

        internal void Post(Action action, long delayMillis)
        {
            lock (_lock)
            {
                var item = (_clock.ElapsedMilliseconds + Math.Max(0, delayMillis), _seq++, action);
                int index = _queue.FindIndex(q => q.Due > item.Item1);
                _queue.Insert(index < 0 ? _queue.Count : index, item);
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Host hook: runs the loop on the calling thread for the given time, each callback when
        /// it falls due, and returns when the time is up and nothing due is left. An exception
        /// from a callback ends the run; the callbacks after it stay queued.
        /// </summary>
        public void RunFor(int milliseconds)
        {
            PrepareMainLooper();
            long end = _clock.ElapsedMilliseconds + Math.Max(0, milliseconds);
            while (true)
            {
                Action next;
                lock (_lock)
                {
                    while (true)
                    {
                        long now = _clock.ElapsedMilliseconds;
                        if (_queue.Count > 0 && _queue[0].Due <= now)
                        {
                            next = _queue[0].Action;
                            _queue.RemoveAt(0);
                            break;
                        }
                        if (now >= end)
                            return;
                        long until = _queue.Count > 0 ? Math.Min(end, _queue[0].Due) : end;
                        Monitor.Wait(_lock, TimeSpan.FromMilliseconds(Math.Max(1, until - now)));
                    }
                }
                next();
            }
        }

        /// <summary>Host hook: runs what is due now, and what that posts with no delay.</summary>
        public void RunPending() => RunFor(0);
    }

    public interface IBinder
    {
    }

    public interface IParcelable
    {
    }

    /// <summary>The token of the one window a view can be in here.</summary>
    public sealed class Binder : Java.Lang.Object, IBinder
    {
        private Binder()
        {
        }

        internal static Binder Window { get; } = new Binder();
    }

    /// <summary>A message for a handler: what it is, two numbers and an object.</summary>
    public sealed class Message : Java.Lang.Object
    {
        internal Message(Handler target, int what, int arg1, int arg2, Java.Lang.Object obj)
        {
            Target = target;
            What = what;
            Arg1 = arg1;
            Arg2 = arg2;
            Obj = obj;
        }

        public Handler Target { get; }

        public int What { get; set; }

        public int Arg1 { get; set; }

        public int Arg2 { get; set; }

        public Java.Lang.Object Obj { get; set; }

        /// <summary>Queues the message on the main loop for its handler's HandleMessage.</summary>
        public void SendToTarget()
        {
            Looper.MainLooper.Post(() => Target.HandleMessage(this), 0);
        }
    }

    /// <summary>Runs callbacks and handles messages on the main loop, from any thread.</summary>
    public class Handler : Java.Lang.Object
    {
        public Message ObtainMessage(int what, int arg1, int arg2) => new Message(this, what, arg1, arg2, null);

        public Message ObtainMessage(int what, int arg1, int arg2, Java.Lang.Object obj) => new Message(this, what, arg1, arg2, obj);

        /// <summary>Subclasses handle the messages sent to them here.</summary>
        public virtual void HandleMessage(Message msg)
        {
        }

        public bool Post(Action action)
        {
            Looper.MainLooper.Post(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.MainLooper.Post(action, delayMillis);
            return true;
        }
    }

    public enum BuildVersionCodes
    {
        M = 23,
        P = 28,
        Tiramisu = 33,
    }

    public static class Build
    {
        /// <summary>This transmitter's model (a host setting).</summary>
        public static string Model { get; set; } = "IXSR";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public static class Environment
    {
        private static string _homeDirectory;

        public static string DirectoryDownloads => "Download";

        /// <summary>
        /// Host setting: the folder that holds the device's files: "storage" (external storage)
        /// and "data" (the app's private data). Defaults to $PRITAREN_HOME, else "home" beside
        /// the program.
        /// </summary>
        public static string HomeDirectory
        {
            get => _homeDirectory ??= System.Environment.GetEnvironmentVariable("PRITAREN_HOME")
                ?? Path.Combine(AppContext.BaseDirectory, "home");
            set => _homeDirectory = value;
        }

        public static Java.IO.File ExternalStorageDirectory => Folder("storage");

        internal static Java.IO.File AppDataDirectory => Folder("data");

        private static Java.IO.File Folder(string name)
        {
            var path = Path.Combine(HomeDirectory, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    public static class SystemClock
    {
        /// <summary>Milliseconds since the machine started.</summary>
        public static long UptimeMillis() => System.Environment.TickCount64;

        /// <summary>Milliseconds since the machine started, sleep included.</summary>
        public static long ElapsedRealtime() => System.Environment.TickCount64;
    }

    public enum WakeLockFlags
    {
        Partial = 1,
    }

    public class PowerManager : Java.Lang.Object
    {
        internal PowerManager()
        {
        }

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

        /// <summary>The screen is on until the device is locked; the host turns it on again.</summary>
        public static bool ScreenOn { get; set; } = true;

        public bool IsScreenOn => ScreenOn;

        /// <summary>Keeps the CPU running; here it only records until when it is held.</summary>
        public class WakeLock : Java.Lang.Object
        {
            private readonly Stopwatch _clock = Stopwatch.StartNew();
            private long _heldUntil;

            internal WakeLock()
            {
            }

            public void Acquire(long timeout)
            {
                _heldUntil = Math.Max(_heldUntil, _clock.ElapsedMilliseconds + timeout);
            }
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            System.Diagnostics.Process.GetProcessById(pid).Kill();
        }
    }

    /// <summary>Nothing vibrates here; each vibration is added to the playback record.</summary>
    public class Vibrator : Java.Lang.Object
    {
        internal Vibrator()
        {
        }

        public void Vibrate(long milliseconds)
        {
            Android.Media.PlaybackLog.Add($"vibrate {milliseconds}");
        }

        public void Cancel()
        {
            Android.Media.PlaybackLog.Add("vibrate cancel");
        }
    }
}
