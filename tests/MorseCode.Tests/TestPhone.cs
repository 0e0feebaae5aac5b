/*
 * Prepares a clean simulated device for each test and starts the app on it.
 */
using System;
using System.Globalization;
using System.IO;
using Android.StandIn;
using AndroidHost;

namespace MorseCode.Tests
{
    public static class TestPhone
    {
        public static void FreshDevice()
        {
            // A unique temp folder per start keeps saved settings and written files from leaking
            // between tests.
            Phone.Folder = Path.Combine(Path.GetTempPath(), "morse-test-" + Guid.NewGuid());
            // Clears answers left over from earlier tests, so no stale reply is used by a later
            // prompt.
            while (Phone.Answers.TryDequeue(out _))
            {
            }
            var english = new CultureInfo("en");
            // English is set as the default for new threads and also on the UI thread, which
            // already exists and does not pick up the defaults.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = english;
            UiThread.Invoke(() => CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = english);
        }

        public static HostEngine StartApp(string sharedText = null)
        {
            FreshDevice();
            return HostEngine.Start(sharedText);
        }
    }
}
