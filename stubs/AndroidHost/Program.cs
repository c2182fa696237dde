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
        /// app starts as after a device boot (BOOT_COMPLETED, not the launcher).
        /// </summary>
        public static int Main(string[] args)
        {
            using var host = new Host(Environment.GetEnvironmentVariable("PRITAREN_HOME")) { RaiseUnhandledExceptions = true };
            Console.WriteLine($"home: {host.HomeDirectory}");
            Print(host.Start(Array.IndexOf(args, "--boot") >= 0));
            string line;
            while ((line = Console.ReadLine()) != null)
                Print(host.Execute(line));
            return 0;
        }

        private static void Print(string output)
        {
            if (output.Length > 0)
                Console.WriteLine(output);
        }
    }
}
