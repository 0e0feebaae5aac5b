/*
 * Forwards log messages to Android's logcat under one fixed tag, with one method per level, and is
 * registered as the Xamarin.Forms dependency for IPlatformLogger.
 */
using MorseCode.Services;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(MorseCode.Droid.PlatformServices.PlatformLogger))]

namespace MorseCode.Droid.PlatformServices
{
    public class PlatformLogger : IPlatformLogger
    {
        const string tag = "example.developer.MorseCode";

        public void LogDebug(string message)
        {
            Android.Util.Log.Debug(tag, message);
        }

        public void LogError(string message)
        {
            Android.Util.Log.Error(tag, message);
        }

        public void LogInfo(string message)
        {
            Android.Util.Log.Info(tag, message);
        }

        public void LogWarning(string message)
        {
            Android.Util.Log.Warn(tag, message);
        }

        /// <summary>
        /// Completes at once with an empty string, because these messages go only to logcat.
        /// </summary>
        public Task<string> GetLogContentAsync()
        {
            return Task.FromResult(string.Empty);
        }
    }
}
