/*
 * A button whose height comes from the translator options menu's default and which, on Android,
 * drops the default padding and shadow.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace MorseCode.Views
{
    public class MenuButton : Xamarin.Forms.Button
    {
        public MenuButton()
        {
            this.HeightRequest = Translating.TranslatorOptionsMenu.DefaultMenuButtonHeight;
            this.On<Xamarin.Forms.PlatformConfiguration.Android>()
                .SetUseDefaultPadding(false);
            this.On<Xamarin.Forms.PlatformConfiguration.Android>()
                .SetUseDefaultShadow(false);
            // Shows the text as written rather than in the platform's default casing.
            this.TextTransform = TextTransform.None;
        }
    }
}
