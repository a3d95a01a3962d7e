/*
 * Builds timestamped log entries, appends them to a file and passes them to event listeners. It
 * also counts exceptions and critical errors. Exceptions are counted before the level filter, so
 * suppressed entries still count. One lock guards file writes and the critical counter, and a
 * second lock guards the exception table.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace LPRCommon.Utility.ErrorHandler
{
    /// <summary>
    /// The suite's one logger: appends entries to FileName, raises NewLoggerEvent for every entry at
    /// or above Level, counts logged exceptions by type and critical errors; more critical errors
    /// than CriticalErrorLimit (lowered again by DecrementCriticalErrorCount) set ShutdownErrorOccurred.
    /// </summary>
    public static class GlobalErrorHandler
    {
        /// <summary>
        /// Shutdown is flagged on the sixth net call to CriticalErrorOccurred, since the check is
        /// count &gt; 5.
        /// </summary>
        public const int CriticalErrorLimit = 5;
        private static readonly object logLock = new object();
        /// <summary>
        /// Keyed by the full type name from GetType().ToString(), so GetExceptionCount needs the
        /// full name, for example "System.IO.IOException".
        /// </summary>
        private static readonly Dictionary<string, int> exceptionCounts = new Dictionary<string, int>();
        private static int criticalErrorCount;
        /// <summary>
        /// Indexed by the level's numeric value; a value past the end of the array falls back to
        /// the enum member's name.
        /// </summary>
        private static readonly string[] levelNames = { "Fatal", "Critical", "Error", "Warning", "Info", "Debug", "VerboseDebug", "VeryVerboseDebug" };

        public static string FileName { get; set; }
        public static LogLevelEnum Level { get; set; } = LogLevelEnum.Info;
        public static bool ShutdownErrorOccurred { get; set; }
        public static event NewErrorHandlerEventHandler NewLoggerEvent;

        public static void LogMessage(LogLevelEnum level, string message)
        {
            LogMessage(level, message, null, null, null);
        }

        public static void LogMessage(LogLevelEnum level, string message, Exception ex)
        {
            LogMessage(level, message, ex, null, null);
        }

        public static void LogMessage(LogLevelEnum level, string message, Exception ex, string details)
        {
            LogMessage(level, message, ex, details, null);
        }

        /// <summary>
        /// Form with the calling method, source file and line; logged with the method as source.
        /// </summary>
        public static void LogMessage(LogLevelEnum level, string message, Exception ex, string details, string method, string file, int line)
        {
            // Only the method is passed on as the source; the file and line are not written to the
            // entry.
            LogMessage(level, message, ex, details, method);
        }

        public static void LogMessage(LogLevelEnum level, string message, Exception ex, string details, string source)
        {
            if (ex != null)
            {
                lock (exceptionCounts)
                {
                    string key = ex.GetType().ToString();
                    exceptionCounts.TryGetValue(key, out int count);
                    exceptionCounts[key] = count + 1;
                }
                if (details == null)
                    details = ex.ToString();
            }
            // A larger enum value counts as more verbose, so an entry is kept only when its level
            // is at or below Level.
            if (level > Level)
                return;
            // With source "Init", the entry reads like "2024-01-01 12:00:00.000 [Error] Init:
            // message | details".
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + ((int)level < levelNames.Length ? levelNames[(int)level] : level.ToString()) + "] "
                + (source != null ? source + ": " : "") + message + (details != null ? " | " + details : "");
            WriteLine(line);
            // Listeners are notified even when FileName is empty and nothing reaches disk.
            try
            {
                NewLoggerEvent?.Invoke(level, message, details, ex);
            }
            catch (Exception)
            {
                // a failing listener must not stop the caller
            }
        }

        public static void WriteBreakLineToLogFile()
        {
            WriteLine(new string('-', 80));
        }

        public static int GetExceptionCount(string exceptionType)
        {
            lock (exceptionCounts)
            {
                exceptionCounts.TryGetValue(exceptionType, out int count);
                return count;
            }
        }

        public static void CriticalErrorOccurred()
        {
            lock (logLock)
            {
                // ShutdownErrorOccurred is never cleared here, so decrementing later does not undo
                // a shutdown that was already flagged.
                criticalErrorCount++;
                if (criticalErrorCount > CriticalErrorLimit)
                    ShutdownErrorOccurred = true;
            }
        }

        public static void DecrementCriticalErrorCount()
        {
            lock (logLock)
            {
                // The count stops at zero, so extra decrements cannot bank credit against future
                // critical errors.
                if (criticalErrorCount > 0)
                    criticalErrorCount--;
            }
        }

        private static void WriteLine(string line)
        {
            // With no file configured the entry is dropped silently, but the logger event still
            // fires.
            if (string.IsNullOrEmpty(FileName))
                return;
            // Serialises appends so that lines written by concurrent callers do not interleave.
            lock (logLock)
            {
                try
                {
                    File.AppendAllText(FileName, line + Environment.NewLine);
                }
                catch (IOException)
                {
                    // logging never throws
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
