/*
 * Writes error lines to a log file; each call opens, appends to and closes the file, creating it
 * on first use, so nothing is held open or buffered.
 */
using System;
using System.IO;

namespace CalneVik.Utils
{
    /// <summary>
    /// Appends time-stamped messages to CalneVik.log beside the program.
    /// </summary>
    public class LoggerUtil
    {
        public static string LogFile
        {
            // Rebuilt on each read from the current AppDomain's base directory.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalneVik.log"); }
        }

        public void Error(string message)
        {
            // The stamp is local time to the second on a 24-hour clock, and a message with line
            // breaks spans several log lines.
            File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " ERROR " + message + Environment.NewLine);
        }
    }
}
