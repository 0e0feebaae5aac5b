// Stand-in for Microsoft.AppCenter.AppCenter (remote service, package not served here): nothing is sent.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool IsNetworkRequestsAllowed { get; set; } = true;

        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
