using System;

namespace PritaRen.Core
{
    /// <summary>
    /// A log that services write to through the IoC container.
    /// </summary>
    public interface ILogging
    {
        void WriteLine(string message);
    }

    /// <summary>
    /// Writes each line to the console, with the time.
    /// </summary>
    public class ConsoleLogger : ILogging
    {
        public void WriteLine(string message)
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {message}");
        }
    }
}
