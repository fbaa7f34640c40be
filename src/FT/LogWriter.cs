/*
 * Appends one pipe-separated line per call to a file named after the current day, inside the
 * LogFolder directory beneath the application's base directory.
 */
using System;
using System.IO;
using System.Web.Configuration;

namespace FT
{
    public static class LogWriter
    {
        private static readonly object fileLock = new object();

        /// <summary>Appends a timestamped line to a dated log file in the folder that Web.config's LogFolder names.</summary>
        public static void WriteLog(string source, string method, string message, string type)
        {
            // The time is read once, so the file name and the line's timestamp agree even across
            // midnight.
            DateTime now = DateTime.Now;
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, WebConfigurationManager.AppSettings["LogFolder"]);
            Directory.CreateDirectory(folder);
            // Serializes appends within this process so concurrent calls don't collide on the same
            // file.
            lock (fileLock)
            {
                File.AppendAllText(Path.Combine(folder, now.ToString("yyyyMMdd") + ".log"),
                    now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "|" + type + "|" + source + "|" + method + "|" + message + Environment.NewLine);
            }
        }
    }
}
