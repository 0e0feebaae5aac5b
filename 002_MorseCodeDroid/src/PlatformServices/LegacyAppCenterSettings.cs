/*
 * Reads, checks for and removes one boolean flag, the network-requests-allowed setting, stored in
 * a named private SharedPreferences file. Each public member calls a static helper that opens the
 * preferences inside one shared lock, so these reads and the removal never interleave within this
 * process. A missing key reads as true.
 */
using System;

using Android.App;
using Android.Content;
using Android.Preferences;

using MorseCode.Services;
using MorseCode.Services.Settings;


[assembly: Xamarin.Forms.Dependency(typeof(MorseCode.Droid.PlatformServices.LegacyAppCenterSettings))]

namespace MorseCode.Droid.PlatformServices
{
    public class LegacyAppCenterSettings : ILegacyAppCenterSettings
    {
        private const string PreferencesName = "AppCenter";

        private const string IsNetworkRequestsAllowedKey = "allowedNetworkRequests";
        /// <summary>
        /// Returned when the key is absent, so an unset flag means allowed.
        /// HasNetworkRequestsAllowedSettingBeenSet tells the two cases apart.
        /// </summary>
        private const bool IsNetworkRequestsAllowedDefaultValue = true;


        public bool IsNetworkRequestsAllowed => GetBoolKeyValue(IsNetworkRequestsAllowedKey, PreferencesName, IsNetworkRequestsAllowedDefaultValue);

        public bool HasNetworkRequestsAllowedSettingBeenSet => ContainsKey(IsNetworkRequestsAllowedKey, PreferencesName);


        public void DeleteNetworkRequestsAllowedSettingValue()
        {
            RemoveKey(IsNetworkRequestsAllowedKey, PreferencesName);
        }


        private static ISharedPreferences GetSharedPreferences(string sharedName)
        {
            var appContext = Application.Context;

            // A blank name falls back to the default preferences. Every caller here passes
            // PreferencesName, so the named private file is used.
            return string.IsNullOrWhiteSpace(sharedName) ? PreferenceManager.GetDefaultSharedPreferences(appContext) : appContext.GetSharedPreferences(sharedName, FileCreationMode.Private);
        }


        private static readonly object locker = new();

        private static bool ContainsKey(string key, string sharedName)
        {
            lock (locker)
            {
                using var sharedPrefs = GetSharedPreferences(sharedName);
                return sharedPrefs.Contains(key);
            }
        }


        private static void RemoveKey(string key, string sharedName)
        {
            lock (locker)
            {
                using var sharedPrefs = GetSharedPreferences(sharedName);
                using var prefsEditor = sharedPrefs.Edit();
                // Apply writes to disk asynchronously but updates the in-memory preferences at
                // once, so a following ContainsKey already sees the key as gone.
                prefsEditor.Remove(key).Apply();
            }
        }


        private static bool GetBoolKeyValue(string key, string sharedName, bool defaultValue)
        {
            lock (locker)
            {
                using var sharedPrefs = GetSharedPreferences(sharedName);
                return sharedPrefs.GetBoolean(key, defaultValue);
            }
        }
    }
}
