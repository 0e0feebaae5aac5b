/*
 * Carries one inserted Morse symbol in an event argument, and provides a button whose icon depends
 * on the platform. On Android the icon is an image file, and on Windows it is a glyph drawn in the
 * Segoe MDL2 Assets font. Both setters are write-only and act only when the value changes. On any
 * other platform they just store the value.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MorseCode.Views
{
    public class CharacterInsertedEventArgs
    {
        public string Character { get; set; }

        public CharacterInsertedEventArgs(string character)
        {
            Character = character;
        }
    }

    public class MultiplatformIconButton : ButtonWithToolTip
    {
        public string AndroidImageFileName
        {
            set
            {
                if (androidImageFileName != value)
                {
                    androidImageFileName = value;
                    if (PlatformHelper.IsAndroid)
                    {
                        // The same file is given for light and dark themes, so the icon stays the
                        // same when the app theme switches.
                        FileImageSource lightThemeSource = new FileImageSource() { File = androidImageFileName };
                        FileImageSource darkThemeSource = new FileImageSource() { File = androidImageFileName };
                        this.SetOnAppTheme(ImageSourceProperty, lightThemeSource, darkThemeSource);
                    }
                }
            }
        }

        #region UwpGlyph

        public string UwpGlyph
        {
            set
            {
                if (uwpGlyph != value)
                {
                    uwpGlyph = value;
                    if (PlatformHelper.IsWindows)
                    {
                        // The font must be set, or the glyph text would render as an ordinary
                        // character instead of an icon.
                        FontFamily = "Segoe MDL2 Assets";
                        Text = uwpGlyph;
                    }
                }
            }
        }

        #endregion UwpGlyph

        private string androidImageFileName;
        private string uwpGlyph;
    }
}
