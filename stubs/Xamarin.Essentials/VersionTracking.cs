// Stand-in for Xamarin.Essentials.VersionTracking: the versions this app has run as are kept in the
// preferences; the current version is the entry assembly's.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        private const string VersionsKey = "VersionTracking.Versions";

        public static bool IsFirstLaunchEver { get; private set; }

        public static bool IsFirstLaunchForCurrentVersion { get; private set; }

        public static string PreviousVersion { get; private set; }

        /// <summary>
        /// Entry assembly version, or "1.0" without one; Xamarin.Essentials uses the app package's
        /// version.
        /// </summary>
        public static string CurrentVersion => Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "1.0";

        public static void Track()
        {
            var stored = Preferences.Get(VersionsKey, (string)null);
            var versions = stored?.Split('|').ToList() ?? new List<string>();
            IsFirstLaunchEver = versions.Count == 0;
            IsFirstLaunchForCurrentVersion = !versions.Contains(CurrentVersion);
            if (IsFirstLaunchForCurrentVersion)
            {
                versions.Add(CurrentVersion);
                Preferences.Set(VersionsKey, string.Join("|", versions));
            }
            PreviousVersion = versions.Count >= 2 ? versions[versions.Count - 2] : null;
        }
    }
}
