/*
 * Wraps Xamarin.Forms and Xamarin.Essentials queries about the running platform, device idiom,
 * theme, application resources and main page, plus the local path of the learning results
 * database. Every member reads Application.Current, Device or DeviceInfo at the moment it is
 * called. Nothing is cached, so the answers follow changes to the theme or the window.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MorseCode
{
    public static class PlatformHelper
    {
        public static bool IsAndroid { get { return Device.RuntimePlatform == Device.Android; } }
        public static bool IsWindows { get { return Device.RuntimePlatform == Device.UWP; } }
        public static bool IsPhoneOrTablet { get { return Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.Tablet; } }
        /// <summary>
        /// This reads the idiom from Xamarin.Essentials DeviceInfo, while IsPhoneOrTablet uses
        /// Xamarin.Forms Device. The two checks are independent, and a device can match neither.
        /// </summary>
        public static bool IsComputerOrTelevision { get { return DeviceInfo.Idiom == DeviceIdiom.Desktop || DeviceInfo.Idiom == DeviceIdiom.TV; } }

        public static bool IsLightTheme { get { return Application.Current.RequestedTheme == OSAppTheme.Light; } }
        public static bool IsDarkTheme { get { return Application.Current.RequestedTheme == OSAppTheme.Dark; } }

        public static Color GetColorFromResources(string resourceKey)
        {
            // The unboxing cast throws InvalidCastException if the resource under this key is not
            // a Color.
            return (Color)Application.Current.Resources[resourceKey];
        }

        public static Page MainPage => Application.Current.MainPage;
        
        /// <summary>
        /// Both sizes fall back to 0 when no main page is set.
        /// </summary>
        public static double WindowWidth => (MainPage as VisualElement)?.Width ?? 0;
        public static double WindowHeight => (MainPage as VisualElement)?.Height ?? 0;

        public static Task<TResult> ShowPopupAsync<TResult>(Popup<TResult> popup)
        {
            return MainPage.Navigation.ShowPopupAsync(popup);
        }

        public static string DatabaseFullPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LearningResults.db3");
            }
        }
    }
}
