using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace MorseCode.Droid.PlatformServices
{
    /// <summary>
    /// Starts activities for a result from the current activity; the handler set when a request starts
    /// receives the result of that request code only, so concurrent requests keep their own handlers.
    /// </summary>
    public static class MainActivityHelper
    {
        private static readonly Dictionary<int, Action<int, Result, Intent>> pendingResults = new();

        public static Action<int, Result, Intent> OnActivityResultAction { get; set; }

        public static void StartActivityForResult(Intent intent, int requestCode)
        {
            lock (pendingResults)
                pendingResults[requestCode] = OnActivityResultAction;
            Xamarin.Essentials.Platform.CurrentActivity.StartActivityForResult(intent, requestCode);
        }

        public static void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            Action<int, Result, Intent> action;
            lock (pendingResults)
                pendingResults.Remove(requestCode, out action);
            action?.Invoke(requestCode, resultCode, data);
        }
    }
}
