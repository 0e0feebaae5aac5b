/*
 * XAML markup extension that supplies a platform-specific icon: a file image on Android and a font
 * glyph on UWP. All three ProvideValue paths end in the parameterless overload. That overload
 * picks the image source from PlatformHelper at the moment XAML evaluates the extension.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode
{
    public class PlatformIconExtension : IMarkupExtension<ImageSource>
    {
        public string AndroidFileName { get; set; }
        public string UwpGlyph { get; set; }
        public double UwpGlyphSize { get { return uwpGlyphSize; } }
        public Color UwpColor { get; set; } = Color.Black;
        public string UwpFontFamily { get { return uwpFontFamily; } }

        public ImageSource ProvideValue()
        {
            if (PlatformHelper.IsAndroid)
            {
                return new FileImageSource() { File = this.AndroidFileName };
            }

            if (PlatformHelper.IsWindows)
            {
                return new FontImageSource() { FontFamily = UwpFontFamily, Glyph = UwpGlyph, Color = UwpColor, Size = UwpGlyphSize };
            }

            // Any other platform gets an exception, so using this extension there fails while the
            // XAML is loading.
            throw new Exception("PlatformIconExtension supports only Android and UWP.");
        }

        public ImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue();
        }

        /// <summary>
        /// Defaults for the UWP glyph; XAML cannot set them because their properties have no
        /// setter.
        /// </summary>
        private Double uwpGlyphSize = 15;
        private string uwpFontFamily = "Segoe MDL2 Assets";

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return (this as IMarkupExtension<ImageSource>).ProvideValue(serviceProvider);
        }
    }
}
