/*
 * Wraps Xamarin.Essentials version tracking. StartVersionsTracking records the running version in
 * the library's history, and the properties read the first-launch flags and the previous and
 * current version strings from that history.
 */
using Xamarin.Essentials;

namespace MorseCode
{
    public static class ApplicationUpdateHelper
    {
        public static void StartVersionsTracking()
        {
            VersionTracking.Track();
        }

        public static bool IsFirstLaunchEver => VersionTracking.IsFirstLaunchEver;

        public static bool IsFirstLaunchForCurrentVersion => VersionTracking.IsFirstLaunchForCurrentVersion;

        public static string VersionFromPreviousRun => VersionTracking.PreviousVersion;

        public static string CurrentVersion => VersionTracking.CurrentVersion;
    }
}
