using System;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Logging
{
    /// <summary>
    /// Writes log lines to the console.
    /// </summary>
    public static class Logger
    {
        /// <summary>Logs a debug message.</summary>
        public static void Debug(string message) => Write("DEBUG", message);

        /// <summary>Logs an information message.</summary>
        public static void Info(string message) => Write("INFO", message);

        /// <summary>Logs a warning.</summary>
        public static void Warn(string message) => Write("WARN", message);

        /// <summary>Logs a warning with its exception.</summary>
        public static void Warn(string message, Exception exception) => Write("WARN", $"{message}: {exception}");

        /// <summary>Logs an error.</summary>
        public static void Error(string message) => Write("ERROR", message);

        private static void Write(string level, string message)
            => Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}");
    }
}
