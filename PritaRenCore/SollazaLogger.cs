using System;
using System.IO;

namespace PritaRen
{
    /// <summary>
    /// The app's log: each line goes to the console and, once a folder is set, to a log file there.
    /// </summary>
    public static class SollazaLogger
    {
        private static readonly object _lock = new object();
        private static string _logFile;

        public static string Version { get; private set; }

        public static void SetFileLogDirectory(string directory)
        {
            lock (_lock)
            {
                _logFile = Path.Combine(directory, "PritaRenLog.txt");
            }
        }

        public static void SetVersion(string version)
        {
            Version = version;
            WriteLine($"Version {version}");
        }

        public static void Write(string text)
        {
            lock (_lock)
            {
                Console.Write(text);
                if (_logFile != null)
                {
                    try
                    {
                        File.AppendAllText(_logFile, text);
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        public static void WriteLine(string text)
        {
            Write($"{DateTime.Now:HH:mm:ss.fff} {text}{Environment.NewLine}");
        }

        public static void WriteLine(object value)
        {
            WriteLine(value?.ToString());
        }
    }
}
