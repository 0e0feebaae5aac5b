// Stand-in for Microsoft.AppCenter.AppCenter (remote service, package not served here): nothing is sent.
// IsNetworkRequestsAllowed is kept on the device across starts, as the SDK keeps it.
using System;
using System.IO;
using Android.StandIn;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static string SettingFile => Path.Combine(Phone.Folder, "appcenter-network-requests-allowed");

        public static bool IsNetworkRequestsAllowed
        {
            get => !File.Exists(SettingFile) || File.ReadAllText(SettingFile) == bool.TrueString;
            set => File.WriteAllText(SettingFile, value.ToString());
        }

        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
