// Stand-in for the maker's account server (sign-in service, not served): runs it on its own until
// Enter or Ctrl+C (see AccountServer).
using System;
using System.Threading;

namespace AccountServer
{
    public static class Program
    {
        /// <summary>Takes an optional port (8735 when none is given).</summary>
        public static int Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : AccountServer.DefaultPort;
            using var server = AccountServer.Start(port);
            using var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            // When input has ended (run in the background), only Ctrl+C or a signal stops it.
            new Thread(() =>
            {
                if (Console.ReadLine() != null)
                    stop.Set();
            }) { IsBackground = true }.Start();
            Console.WriteLine($"Account server listening on {server.Url} (Enter or Ctrl+C stops it)");
            stop.Wait();
            return 0;
        }
    }
}
