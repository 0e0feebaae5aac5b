using System;
using System.IO;
using Android.StandIn;
using AndroidHost;

namespace MorseCode.Tests
{
    public static class TestPhone
    {
        public static void FreshDevice()
        {
            Phone.Folder = Path.Combine(Path.GetTempPath(), "morse-test-" + Guid.NewGuid());
            while (Phone.Answers.TryDequeue(out _))
            {
            }
        }

        public static HostEngine StartApp(string sharedText = null)
        {
            FreshDevice();
            return HostEngine.Start(sharedText);
        }
    }
}
