// Stand-in for Android.OS, Android.Net, Android.Runtime, Android.Util and Android.Preferences of Mono.Android:
// the build version, bundles, file descriptors over real files, URIs of device-folder files, the log.
using System;
using System.IO;
using Android.Content;

namespace Android.OS
{
    /// <summary>
    /// Imitates Android's OS, URI, log and preference types over local files and stderr; SdkInt is
    /// fixed at 33 here, whereas Android reports the device's own API level.
    /// </summary>
    public enum BuildVersionCodes
    {
        M = 23,
        N = 24,
        O = 26,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public class ParcelFileDescriptor : Java.Lang.Object
    {
        internal ParcelFileDescriptor(FileStream stream)
        {
            FileDescriptor = new Java.IO.FileDescriptor(stream);
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public void Close() => FileDescriptor.Stream.Dispose();

        protected override void Dispose(bool disposing) => Close();

        public class AutoCloseOutputStream : Java.IO.FileOutputStream
        {
            public AutoCloseOutputStream(ParcelFileDescriptor descriptor) : base(descriptor.FileDescriptor)
            {
            }
        }
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);

        internal abstract string Path { get; }

        private class StringUri : Uri
        {
            private readonly string text;

            public StringUri(string text)
            {
                this.text = text;
            }

            internal override string Path => new System.Uri(text).LocalPath;

            public override string ToString() => text;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Info(string tag, string msg) => Write("I", tag, msg);

        public static int Warn(string tag, string msg) => Write("W", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        private static int Write(string priority, string tag, string msg)
        {
            Console.Error.WriteLine($"{priority}/{tag}: {msg}");
            return msg?.Length ?? 0;
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            // The file name "default" differs from Android, which names the default preferences
            // after the package with a "_preferences" suffix.
            return context.GetSharedPreferences("default", FileCreationMode.Private);
        }
    }
}
