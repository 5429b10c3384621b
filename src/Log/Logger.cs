namespace Torritix.Services.PHome.Log
{
    using System;

    /// <summary>
    /// The service's log: one line an event (time, level, source, message) on standard error.
    /// </summary>
    public class Logger
    {
        private static Logger ourInstance = new Logger();

        public static Logger GetInstance()
        {
            return ourInstance;
        }

        public void LogEvent(string source, LogLevel level, string message)
        {
            Console.Error.WriteLine("{0:o} {1} {2}: {3}", DateTime.Now, level, source, message);
        }
    }
}
