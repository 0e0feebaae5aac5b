// Stand-in for Android.App of Mono.Android: the activity with its lifecycle and results, and the application
// context. The document pickers (create/open document) take the file name the host queued (Phone.NextAnswer)
// in the device folder, print "[file] <name>" and answer through OnActivityResult on the UI thread.
using System;
using System.IO;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        public Window Window { get; } = new Window();

        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        /// <summary>
        /// Intents other than the create-document and open-document pickers return here and never
        /// get a result; Android would start the activity the intent resolves to, or throw
        /// ActivityNotFoundException when none does.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            var target = intent.Action == Intent.ActionChooser ? intent.GetIntentExtra(Intent.ExtraIntent) : intent;
            if (target.Action != Intent.ActionCreateDocument && target.Action != Intent.ActionOpenDocument)
                return;
            var name = Phone.NextAnswer();
            if (name == null)
            {
                UiThread.Post(() => OnActivityResult(requestCode, Result.Canceled, null));
                return;
            }
            var path = Path.Combine(Phone.Folder, name);
            if (target.Action == Intent.ActionCreateDocument && !File.Exists(path))
                File.WriteAllBytes(path, new byte[0]);
            Phone.Print($"[file] {name}");
            var data = new Intent { Data = Net.Uri.Parse(new Uri(path).AbsoluteUri) };
            UiThread.Post(() => OnActivityResult(requestCode, Result.Ok, data));
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();
    }
}

namespace Android.StandIn
{
    using Activity = Android.App.Activity;

    public static class ActivityManager
    {
        public static T Start<T>(Intent intent) where T : Activity, new()
        {
            return UiThread.Invoke(() =>
            {
                var activity = new T { Intent = intent };
                activity.PerformCreate(null);
                activity.PerformResume();
                return activity;
            });
        }

        public static void Pause(Activity activity) => UiThread.Invoke(activity.PerformPause);

        public static void Resume(Activity activity) => UiThread.Invoke(activity.PerformResume);
    }
}
