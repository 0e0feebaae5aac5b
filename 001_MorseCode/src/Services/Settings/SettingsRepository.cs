/*
 * Implements the settings repository on top of Xamarin.Essentials Preferences, with one Get and
 * one Set overload for each stored type. Each call goes straight to the platform store, and Get
 * returns the given default when the key is missing.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MorseCode.Services.Settings
{
    public class SettingsRepository : ISettingsRepository
    {
        public string Get(string key, string defaultValue)
        {
            return Preferences.Get(key, defaultValue);
        }

        public bool Get(string key, bool defaultValue)
        {
            return Preferences.Get(key, defaultValue);
        }

        public int Get(string key, int defaultValue)
        {
            return Preferences.Get(key, defaultValue);
        }

        public double Get(string key, double defaultValue)
        {
            return Preferences.Get(key, defaultValue);
        }

        public void Set(string key, string value)
        {
            Preferences.Set(key, value);
        }

        public void Set(string key, bool value)
        {
            Preferences.Set(key, value);
        }

        public void Set(string key, int value)
        {
            Preferences.Set(key, value);
        }

        public void Set(string key, double value)
        {
            Preferences.Set(key, value);
        }

        /// <summary>
        /// Removes every entry in the default Preferences store.
        /// </summary>
        public void ClearAll()
        {
            Preferences.Clear();
        }

        /// <summary>
        /// Each Set call already writes its value, so there is nothing to flush here and a
        /// completed task is returned.
        /// </summary>
        public Task ForceSaveAsync()
        {
            return Task.CompletedTask;
        }
    }
}
