// Stand-in for Microsoft.AppCenter.Crashes.Crashes (remote service, package not served here): error reports
// are kept on the device and shown in the log; nothing is sent.
using System;
using System.Collections.Generic;
using Android.StandIn;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        private static readonly List<(Exception Exception, IDictionary<string, string> Properties)> Reports =
            new List<(Exception, IDictionary<string, string>)>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties)
        {
            lock (Reports)
            {
                Reports.Add((exception, properties));
            }
            Phone.Print("[crash report kept] " + exception.Message + (AppCenter.IsNetworkRequestsAllowed ? "" : " (network requests not allowed)"));
        }
    }
}
