/*
 * Sets the Android status bar background to a Forms color, converted with ToAndroid, but only
 * while the current activity is the app's MainActivity.
 */
using MorseCode.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(MorseCode.Droid.PlatformServices.StatusBar))]

namespace MorseCode.Droid.PlatformServices
{
    public class StatusBar : IStatusBar
    {
        public void SetColor(Color backgroundColor, Color textColor)
        {
            if(Xamarin.Essentials.Platform.CurrentActivity is MainActivity mainActivity)
                mainActivity.SetStatusBarColor(backgroundColor.ToAndroid());
        }
    }
}
