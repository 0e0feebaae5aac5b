// Stand-in for Xamarin.Essentials.Preferences: the values live in preferences.json in the device folder
// and are written on every change; a new device folder starts with no values.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.StandIn;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object Gate = new object();
        private static string path;
        private static Dictionary<string, JsonElement> values;

        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue);

        public static int Get(string key, int defaultValue) => Get<int>(key, defaultValue);

        public static double Get(string key, double defaultValue) => Get<double>(key, defaultValue);

        /// <summary>
        /// A null value is stored as JSON null, so Get then returns null, not the default;
        /// Xamarin.Essentials removes the key instead.
        /// </summary>
        public static void Set(string key, string value) => Set<string>(key, value);

        public static void Set(string key, bool value) => Set<bool>(key, value);

        public static void Set(string key, int value) => Set<int>(key, value);

        public static void Set(string key, double value) => Set<double>(key, value);

        public static void Clear()
        {
            lock (Gate)
            {
                Load().Clear();
                Save();
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (Gate)
            {
                return Load().TryGetValue(key, out var value) ? value.Deserialize<T>() : defaultValue;
            }
        }

        private static void Set<T>(string key, T value)
        {
            lock (Gate)
            {
                Load()[key] = JsonSerializer.SerializeToElement(value);
                Save();
            }
        }

        private static Dictionary<string, JsonElement> Load()
        {
            var currentPath = Path.Combine(Phone.Folder, "preferences.json");
            if (currentPath != path)
            {
                path = currentPath;
                values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                    : new Dictionary<string, JsonElement>();
            }
            return values;
        }

        private static void Save()
        {
            File.WriteAllText(path, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
