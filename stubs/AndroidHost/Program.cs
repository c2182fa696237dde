// Stand-in for the Android host: starts the app the way Android does and reads typed commands,
// one a line, that stand in for the touch screen.
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("The application class is not in the build yet; only 'screen' is accepted.");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var command = line.Trim();
                if (command.Length == 0)
                    continue;
                if (command == "screen")
                    Console.WriteLine("(no activity)");
                else
                    Console.WriteLine($"unknown command: {command}");
            }
            return 0;
        }
    }
}
