/*
 * The Android entry activity starts the shared Forms app and relays platform callbacks to it. On
 * creation, it initialises Essentials, Forms, logging and App Center error reporting, stores text
 * shared from another app, then loads the app. Activity results, permission results, and pause and
 * resume events are forwarded to shared helpers.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using MorseCode.Droid.PlatformServices;
using MorseCode.Services;
using MorseCode.Services.RemoteErrorLogging;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace MorseCode.Droid
{
    public class MainActivity : FormsAppCompatActivity
    {
        private const string TextMimeType = "text/plain";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            Logger.UsePlatformLoger();
            AppCenterErrorLogger.InitAppCenter(true);

            // The shared text is stored before LoadApplication, so it is already set when App is
            // constructed.
            TakeTextFromAnotherApp(Intent);
            LoadApplication(new App());
        }

        private static void TakeTextFromAnotherApp(Intent intent)
        {
            // Only plain-text share intents are taken; a null intent or any other action or type
            // leaves the stored text unchanged.
            if (intent?.Action == Intent.ActionSend && intent.Type == TextMimeType)
                TextForTranslationFromAnotherApp.Text = intent.GetStringExtra(Intent.ExtraText);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            MainActivityHelper.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnPause()
        {
            base.OnPause();
            AndroidLifeCycle.RaiseOnPause(this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            AndroidLifeCycle.RaiseOnResume(this);
        }
    }
}
