/*
 * Sends handled exceptions to App Center Crashes. InitAppCenter starts the SDK with the Crashes
 * service, choosing the app key by isAndroid.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;

namespace MorseCode.Services.RemoteErrorLogging
{
    public class AppCenterErrorLogger : IRemoteErrorLogger
    {
        public static void InitAppCenter(bool isAndroid)
        {
            AppCenter.Start(isAndroid ? "<android-app-secret>" : "<uwp-app-secret>", typeof(Crashes));
        }

        /// <summary>
        /// Maps to the SDK-wide network switch, so turning it off blocks all App Center network
        /// requests, not only error reports.
        /// </summary>
        public bool IsRemoteErrorReportingEnabled
        {
            get => AppCenter.IsNetworkRequestsAllowed;
            set => AppCenter.IsNetworkRequestsAllowed = value;
        }

        public void Log(Exception exception, Dictionary<string, string> properties)
        {
            Crashes.TrackError(exception, properties);
        }
    }
}
