/*
 * Shows a short or long Android toast with the given text on the application context; it is
 * registered as the Xamarin.Forms dependency for IToast.
 */
using Android.Content;
using MorseCode.Services;

[assembly: Xamarin.Forms.Dependency(typeof(MorseCode.Droid.PlatformServices.ToastAndroid))]

namespace MorseCode.Droid.PlatformServices
{
    public class ToastAndroid : IToast
    {
        public void Show(string text, bool longToast = true)
        {
            var duration = longToast ? Android.Widget.ToastLength.Long : Android.Widget.ToastLength.Short;
            Android.Widget.Toast.MakeText(Android.App.Application.Context, text, duration).Show();
        }
    }
}
