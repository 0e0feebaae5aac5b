/*
 * Sends log messages to the debug output, each prefixed with its level name (for example "Warning:
 * low disk"); Debug.WriteLine writes only in builds with DEBUG defined.
 */
using System.Diagnostics;

namespace MorseCode.Services
{
    public class DebugLogger : IPlatformLogger
    {
        public void LogError(string message) => Debug.WriteLine("Error: " + message);

        public void LogWarning(string message) => Debug.WriteLine("Warning: " + message);

        public void LogInfo(string message) => Debug.WriteLine("Info: " + message);

        public void LogDebug(string message) => Debug.WriteLine("Debug: " + message);
    }
}
