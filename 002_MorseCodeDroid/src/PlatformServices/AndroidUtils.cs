/*
 * Reports whether the device runs at least a given Android API level, reading the platform version
 * once and caching it.
 */
using Android.OS;

namespace MorseCode.Droid.PlatformServices;

public static class AndroidUtils
{
    private static int? sdkInt;

    /// <summary>
    /// Read on first access; later calls reuse the cached value.
    /// </summary>
    private static int SdkInt => sdkInt ??= (int)Build.VERSION.SdkInt;

    public static bool HasApiLevel(BuildVersionCodes versionCode)
    {
        return SdkInt >= (int)versionCode;
    }

    public static bool IsAtLeastAndroid8 => HasApiLevel(BuildVersionCodes.O);
    public static bool IsAtLeastAndroid6 => HasApiLevel(BuildVersionCodes.M);
}
