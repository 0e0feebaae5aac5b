/*
 * Collects an in-memory list of log entries, each tagged with a one-letter kind ('P' page, 'E'
 * error, 'W' warning, 'I' info, 'D' debug), and mirrors them to a platform logger and, for errors,
 * to a remote error logger. The PlatformLogger getter chooses the platform logger lazily, or
 * UsePlatformLoger and UseDebugLoger set it directly. The Log methods read the field, not the
 * property, so they skip the platform logger until one of those has run. Errors also carry the
 * page name set by SetPage, and the JustOnce variants suppress repeats per group name for the rest
 * of the process.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using Xamarin.Forms;
using MorseCode.Services.RemoteErrorLogging;

namespace MorseCode.Services
{
    public static class Logger
    {
        public const bool LoggingUsingPlatformLoggerEnabled = true;

        private static string currentPageName = "";

        public static IPlatformLogger PlatformLogger
        {
            get
            {
                // On first access it tries the dependency-service logger and falls back to
                // DebugLogger only if that lookup throws.
                if (platformLogger == null)
                {
                    try
                    {
                        UsePlatformLoger();
                    }
                    catch
                    {
                        UseDebugLoger();
                    }
                }
                return platformLogger;
            }
        }

        private static IPlatformLogger platformLogger = null;

        public static void UsePlatformLoger()
        {
            platformLogger = DependencyService.Get<IPlatformLogger>();
        }

        public static void UseDebugLoger()
        {
            platformLogger = new DebugLogger();
        }

        public static void SetPage(string name)
        {
            // A page entry is recorded only when the name changes, so calling SetPage("Home")
            // twice in a row adds one entry.
            if (currentPageName != name)
            {
                currentPageName = name;
                log.Add(new LogItem('P', name));
            }
        }

        public static string CurrentPage
        {
            get
            {
                return currentPageName;
            }
        }


        public static IRemoteErrorLogger remoteErrorLogger = new AppCenterErrorLogger();

        private static List<LogItem> log = new List<LogItem>();

        /// <summary>
        /// Stays null until the first group is marked; HasAlreadyBeenReported treats null as
        /// nothing reported yet.
        /// </summary>
        private static List<string> alreadyReportedErrors = null;

        private static bool HasAlreadyBeenReported(string errorGroupName)
        {
            return alreadyReportedErrors?.Contains(errorGroupName) ?? false;
        }

        private static void MarkAsReported(string errorGroupName)
        {
            if (alreadyReportedErrors == null)
            {
                alreadyReportedErrors = new List<string>();
            }
            if (!HasAlreadyBeenReported(errorGroupName))
            {
                alreadyReportedErrors.Add(errorGroupName);
            }
        }

        public static void LogErrorJustOnce(
            string errorGroupName, 
            string message,
            Exception exception = null,         
            Action actionAfterLogging = null)
        {
            if (HasAlreadyBeenReported(errorGroupName))
            {
                return;
            }
            LogError(message, exception);
            actionAfterLogging?.Invoke();
            // Marking comes after logging and the callback, so if either throws, the group stays
            // unmarked and a later call tries again.
            MarkAsReported(errorGroupName);
        }


        public static void LogWarningJustOnce(
            string errorGroupName,
            string message)
        {
            if (HasAlreadyBeenReported(errorGroupName))
            {
                return;
            }
            LogWarning(message);
            MarkAsReported(errorGroupName);
        }

        public static void LogError(string message, Exception exception = null)
        {
            var eventProperties = new Dictionary<string, string>();
            // With no exception, a new one is built from the message and the caller's stack trace,
            // with file and line info, is sent as properties. With an exception, the message is
            // sent as additionalMessage instead.
            if (exception == null)
            {
                exception = new Exception(message);
                eventProperties = StackTraceAsDictionary(new StackTrace(true));
            }
            else
            {
                eventProperties = new Dictionary<string, string>() { { "additionalMessage", message } };
            }
            if (!string.IsNullOrEmpty(currentPageName))
            {
                eventProperties.Add("currentPageName", currentPageName);
            }
            log.Add(new LogItem('E', message));
            remoteErrorLogger.Log(exception, eventProperties);
            platformLogger?.LogError(message);
        }
        
        private static Dictionary<string, string> StackTraceAsDictionary(StackTrace stackTrace, int maxFrames = 19)
        {
            var stackTraceString = stackTrace.ToString();
            var lines = stackTraceString.Split('\n');
            // Caps the entries at maxFrames lines. A 25-line trace gives keys stackTrace0 to
            // stackTrace18, and a 5-line trace gives stackTrace0 to stackTrace4; these keys cannot
            // collide with currentPageName, which is added later.
            var loopTo = lines.Length < maxFrames ? lines.Length : maxFrames;
            var eventProperties = new Dictionary<string, string>();
            for (int i = 0; i < loopTo; i++)
            {
                eventProperties.Add($"stackTrace{i}", lines[i]);
            }
            return eventProperties;
        }

        public static void LogWarning(string message)
        {
            log.Add(new LogItem('W', message));
            platformLogger?.LogWarning(message);
        }

        public static void LogInfo(string message)
        {
            log.Add(new LogItem('I', message));
            platformLogger?.LogInfo(message);
        }

        /// <summary>
        /// Calls to this method, including evaluation of their arguments, are compiled away in
        /// builds without the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        public static void LogDebug(string message)
        {
            log.Add(new LogItem('D', message));
            platformLogger?.LogDebug(message);
        }

        /// <summary>
        /// Returns the live list itself, so callers see later entries, and ClearLog empties what
        /// they hold.
        /// </summary>
        public static List<LogItem> GetLog()
        {
            return log;
        }

        public static void ClearLog()
        {
            log.Clear();
        }

        public static bool IsRemoteErrorReportingEnabled
        {
            get { return remoteErrorLogger.IsRemoteErrorReportingEnabled; }
            set { remoteErrorLogger.IsRemoteErrorReportingEnabled = value; }
        }

    }
}
