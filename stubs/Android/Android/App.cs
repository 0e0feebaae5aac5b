// Stand-in for Android.App of Mono.Android: the activity with its lifecycle and results, and the application context.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    public class Application : Context
    {
        public static Context Context { get; internal set; } = new Application();
    }

    public class Activity : Context
    {
        public Window Window { get; } = new Window();

        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            Application.Context = this;
        }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnNewIntent(Intent intent) { }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
        }
    }
}
