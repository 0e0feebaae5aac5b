/*
 * Android language setter, registered with the Forms dependency service, that mirrors the current
 * activity's window layout when the chosen language version reads right to left.
 */
using System.Globalization;
using Android.Views;
using MorseCode.Models;
using MorseCode.Services;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(MorseCode.Droid.PlatformServices.ApplicationLanguageSetter))]

namespace MorseCode.Droid.PlatformServices;

public class ApplicationLanguageSetter : IApplicationLanguageSetter
{
    public void SetLanguage(CultureInfo ci, LanguageVersion languageVersion)
    {
        // A null language version counts as left to right.
        var rightToLeft = languageVersion?.RightToLeft == true;
        var layoutDirection = rightToLeft ? LayoutDirection.Rtl : LayoutDirection.Ltr;
        Platform.CurrentActivity.Window.DecorView.LayoutDirection = layoutDirection;
    }
}
