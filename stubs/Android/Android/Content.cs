// Stand-in for Android.Content, Android.Content.PM, Android.Content.Res and Android.Database of Mono.Android:
// the context, intents, the content resolver over the device folder's files, and in-memory shared preferences.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.OS;
using Android.StandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string CameraService = "camera";
        public const string InputMethodService = "input_method";

        private static readonly ConcurrentDictionary<string, ISharedPreferences> preferences = new ConcurrentDictionary<string, ISharedPreferences>();

        public PackageManager PackageManager { get; } = new PackageManager();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Resources Resources { get; } = new Resources();

        /// <summary>
        /// Only the camera and input-method names give a service here; any other name gives null,
        /// even one Android serves, such as "audio".
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case CameraService: return Hardware.Camera2.CameraManager.Instance;
                case InputMethodService: return new Views.InputMethods.InputMethodManager();
                default: return null;
            }
        }

        /// <summary>
        /// The mode is ignored, and preferences live only in memory for this process, shared by
        /// every context under the same name; Android keeps them in a file that survives restarts.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return preferences.GetOrAdd(name, _ => new SharedPreferences());
        }
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionCreateDocument = "android.intent.action.CREATE_DOCUMENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }

        public string Type { get; private set; }

        public Net.Uri Data { get; set; }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        /// <summary>
        /// The category is dropped, unlike Android, which adds it to the intent.
        /// </summary>
        public Intent AddCategory(string category) => this;

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, string[] value) => Put(name, value);

        public Intent PutExtra(string name, Intent value) => Put(name, value);

        private Intent Put(string name, object value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value as string : null;

        internal Intent GetIntentExtra(string name) => extras.TryGetValue(name, out var value) ? value as Intent : null;

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }
    }

    public class ContentResolver : Java.Lang.Object
    {
        public ParcelFileDescriptor OpenFileDescriptor(Net.Uri uri, string mode)
        {
            // A "t" or "a" in the mode is ignored, so "wt" does not truncate and "wa" does not
            // append as they do on Android; the URI's path is opened as a local file.
            var fileMode = mode.Contains("w") ? FileMode.OpenOrCreate : FileMode.Open;
            var access = mode.Contains("w") ? (mode.Contains("r") ? FileAccess.ReadWrite : FileAccess.Write) : FileAccess.Read;
            return new ParcelFileDescriptor(new FileStream(uri.Path, fileMode, access, FileShare.ReadWrite));
        }

        /// <summary>
        /// Always null, the answer Android gives only when no stream type matches the filter.
        /// </summary>
        public string[] GetStreamTypes(Net.Uri uri, string mimeTypeFilter) => null;

        public AssetFileDescriptor OpenTypedAssetFileDescriptor(Net.Uri uri, string mimeType, Bundle opts)
        {
            return new AssetFileDescriptor(uri.Path);
        }

        public ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var path = uri.Path;
            if (!File.Exists(path))
                return null;
            var row = new Dictionary<string, string>
            {
                ["_display_name"] = Path.GetFileName(path),
                ["_size"] = new FileInfo(path).Length.ToString(),
            };
            return new Cursor(projection, row);
        }

        private class Cursor : Java.Lang.Object, ICursor
        {
            private readonly string[] columns;
            private readonly Dictionary<string, string> row;

            public Cursor(string[] projection, Dictionary<string, string> row)
            {
                columns = projection;
                this.row = row;
            }

            public bool MoveToFirst() => true;

            public int GetColumnIndex(string columnName) => row.ContainsKey(columnName) ? Array.IndexOf(columns, columnName) : -1;

            public string GetString(int columnIndex) => row[columns[columnIndex]];
        }
    }

    public interface ISharedPreferences : IDisposable
    {
        bool Contains(string key);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : IDisposable
    {
        ISharedPreferencesEditor Remove(string key);
        void Apply();
    }

    internal class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private readonly ConcurrentDictionary<string, object> values = new ConcurrentDictionary<string, object>();

        public bool Contains(string key) => values.ContainsKey(key);

        public bool GetBoolean(string key, bool defValue) => values.TryGetValue(key, out var value) ? (bool)value : defValue;

        public ISharedPreferencesEditor Edit() => new Editor(values);

        private class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly ConcurrentDictionary<string, object> values;
            private readonly List<Action> changes = new List<Action>();

            public Editor(ConcurrentDictionary<string, object> values)
            {
                this.values = values;
            }

            public ISharedPreferencesEditor Remove(string key)
            {
                changes.Add(() => values.TryRemove(key, out _));
                return this;
            }

            public void Apply()
            {
                changes.ForEach(change => change());
                changes.Clear();
            }
        }
    }
}

namespace Android.Content.PM
{
    /// <summary>
    /// Has no members, unlike Android's Granted and Denied, so grant results cannot be compared
    /// against them by name.
    /// </summary>
    public enum Permission
    {
    }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCameraFlash = "android.hardware.camera.flash";

        public FeatureInfo[] GetSystemAvailableFeatures()
        {
            return new[] { new FeatureInfo { Name = "android.hardware.camera" }, new FeatureInfo { Name = FeatureCameraFlash } };
        }
    }

    public class FeatureInfo : Java.Lang.Object
    {
        public string Name { get; set; }
    }
}

namespace Android.Content.Res
{
    public class AssetFileDescriptor : Java.Lang.Object
    {
        private readonly string path;

        internal AssetFileDescriptor(string path)
        {
            this.path = path;
        }

        public Stream CreateInputStream() => File.OpenRead(path);
    }

    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// Every name gives 0, which Android returns only for a resource it cannot find.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => 0;
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
    }
}
