/*
 * Writes tab-separated log lines to a file in the settings folder. Each line holds the time, log
 * type, module, method, message and exception text.
 */
using System;
using System.IO;

namespace TA.SOLMEZO.Common.ApplicationLog
{
    public enum LogTypes
    {
        INFO,
        ERROR
    }

    public static class ApplicationLog
    {
        private static readonly object logLock = new object();

        /// <summary>
        /// Appends one line to ApplicationLog.txt in the settings folder.
        /// </summary>
        public static void Write(LogTypes logType, Modules module, string method, string message, Exception exception)
        {
            // The line is built outside the lock, so only the append is serialized. This lock is
            // separate from the one in CMSDataAccess.
            string line = string.Join("\t", DateTime.Now.ToString("u"), logType, module, method, message, exception) + Environment.NewLine;
            lock (logLock)
            {
                File.AppendAllText(Routines.GetSettingFilePath() + "ApplicationLog.txt", line);
            }
        }
    }
}
