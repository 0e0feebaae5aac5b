using Xamarin.Essentials;

namespace MorseCode
{
    public class ClipboardTools
    {
        /// <summary>
        /// Returns false only on Android 13 or later, where the system already reports the copy
        /// itself.
        /// </summary>
        public static bool ShouldShowToastAfterCopyingToClipboard()
        {
            if (PlatformHelper.IsAndroid && DeviceInfo.Version.Major >= 13)
            {
                // Android 13+ shows native toast when something is copied to clipboard
                return false;
            }

            return true;
        }
    }
}
