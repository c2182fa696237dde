// Stand-in for the Android host: starts the app the way Android does and reads typed commands,
// one a line, that stand in for the touch screen, the transmitter's controls and the system's
// broadcasts (see Host).
using System;

namespace AndroidHost
{
    public static class Program
    {
        /// <summary>
        /// The device's home folder is $PRITAREN_HOME when set, else a fresh one; with --boot the
        /// app starts as after a device boot (BOOT_COMPLETED, not the launcher). The transmitter's
        /// model is $PRITAREN_MODEL when set.
        /// </summary>
        public static int Main(string[] args)
        {
            Android.OS.Build.Model = Environment.GetEnvironmentVariable("PRITAREN_MODEL") ?? Android.OS.Build.Model;
            using var host = new Host(Environment.GetEnvironmentVariable("PRITAREN_HOME")) { RaiseUnhandledExceptions = true };
            Console.WriteLine($"home: {host.HomeDirectory}");
            Print(host.Start(Array.IndexOf(args, "--boot") >= 0));
            string line;
            while ((line = Console.ReadLine()) != null)
                Print(host.Execute(line));
            return 0;
        }

        private static int _playbackShown;

        /// <summary>Prints a command's output, then what was played, spoken or vibrated since the last command.</summary>
        private static void Print(string output)
        {
            if (output.Length > 0)
                Console.WriteLine(output);
            var playback = Android.Media.PlaybackLog.Entries;
            for (; _playbackShown < playback.Count; _playbackShown++)
                Console.WriteLine($"playback: {playback[_playbackShown]}");
        }
    }
}
