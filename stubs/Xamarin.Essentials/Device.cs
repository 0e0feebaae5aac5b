// Stand-in for Xamarin.Essentials.DeviceInfo and DeviceDisplay: an Android 13 phone with a 60 Hz screen.
using System;

namespace Xamarin.Essentials
{
    public enum DeviceIdiom
    {
        Phone,
        Desktop,
        TV,
    }

    /// <summary>
    /// Fixed values: always a phone on version 13, not the real device.
    /// </summary>
    public static class DeviceInfo
    {
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;

        public static Version Version => new Version(13, 0);
    }

    public struct DisplayInfo
    {
        public double RefreshRate { get; set; }
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }

        public static DisplayInfo MainDisplayInfo => new DisplayInfo { RefreshRate = 60 };
    }
}
