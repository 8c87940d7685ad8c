using System;
using System.Collections.Generic;

namespace FitmentDesk
{
    /// <summary>
    /// Keeps the time-stamped log lines of this run while IsEnabled is set; the log window shows
    /// them. Safe to call from any thread.
    /// </summary>
    public static class Logger
    {
        private static readonly List<string> _lines = new List<string>();

        public static bool IsEnabled { get; set; }

        public static void Log(string message)
        {
            if (!IsEnabled) return;
            string line = DateTime.Now.ToString("HH:mm:ss.fff") + "  " + message;
            lock (_lines) _lines.Add(line);
        }

        public static void LogException(string context, Exception ex)
        {
            Log("ERROR in " + context + ": " + ex);
        }

        /// <summary>
        /// A copy of the lines kept so far, oldest first.
        /// </summary>
        public static string[] GetLines()
        {
            lock (_lines) return _lines.ToArray();
        }
    }
}
