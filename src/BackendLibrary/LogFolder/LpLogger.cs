/*
 * Writes every log call to the console with the time, level and thread name, and keeps entries
 * whose level is not below MinLevelToServer in an in-memory list. Each access to that list locks
 * on the list itself. GetLogs moves the crash-log entries from CrashlogsCache to the front of the
 * list and returns a copy. DeleteLogs then removes the given entries, matched by object reference.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BackendLibrary.CacheFolder;
using Xamarin;

namespace BackendLibrary.LogFolder
{
    /// <summary>
    /// Пишет лог в консоль и хранит записи уровня не ниже MinLevelToServer, пока SendLogsTask не отправит их.
    /// </summary>
    public static class LpLogger
    {
        private const string XamarinInsightsApiKey = "b9132bfd270986343ba0f24c89f80d9bd2cb5e96";
        private static readonly List<Log> Logs = new List<Log>();

        /// <summary>
        /// Write compares with &lt;, so an entry whose level equals this value is kept.
        /// </summary>
        public static LogLevel MinLevelToServer = LogLevel.Error;

        public static long LastSendingLogsTimestamp;

        public static void LOG_D(string message)
        {
            Write(LogLevel.Debug, message, null, null);
        }

        public static void LOG_I(string message, Exception exception = null, string details = null)
        {
            Write(LogLevel.Info, message, exception, details);
        }

        public static void LOG_W(string message, Exception exception = null)
        {
            Write(LogLevel.Warn, message, exception, null);
        }

        public static void LOG_E(string message, Exception exception = null, string details = null)
        {
            Write(LogLevel.Error, message, exception, details);
        }

        /// <summary>
        /// Хранимые записи вместе с сохраненными в CrashlogsCache.
        /// </summary>
        public static List<Log> GetLogs()
        {
            lock (Logs)
            {
                // Taking the crash logs deletes their file, so from here on they exist only in
                // this list until DeleteLogs removes them. Inserting at index 0 puts them ahead of
                // the entries written in this run.
                Logs.InsertRange(0, CrashlogsCache.TakeCrashLogs());
                return new List<Log>(Logs);
            }
        }

        public static void DeleteLogs(Log[] logs)
        {
            lock (Logs)
            {
                foreach (var log in logs)
                {
                    Logs.Remove(log);
                }
            }
        }

        public static void InitXamarinInsights()
        {
            Insights.Initialize(XamarinInsightsApiKey);
        }

        private static void Write(LogLevel level, string message, Exception exception, string details)
        {
            // Example: message "x", details "d" and an exception give "x (d)", then a newline and
            // the exception's text.
            string text = message + (details == null ? "" : " (" + details + ")") + (exception == null ? "" : "\n" + exception);
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + level.ToString().ToUpperInvariant() + " [" +
                              Thread.CurrentThread.Name + "] " + text);
            if (level < MinLevelToServer)
            {
                return;
            }
            lock (Logs)
            {
                Logs.Add(new Log(level, text));
            }
        }
    }
}
