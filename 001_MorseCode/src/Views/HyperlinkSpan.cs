/*
 * An underlined text span that opens its Url through the Essentials launcher when tapped.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MorseCode.Views
{
    public class HyperlinkSpan : Span
    {
        public static readonly BindableProperty UrlProperty =
            BindableProperty.Create(nameof(Url), typeof(string), typeof(HyperlinkSpan), null);

        public string Url
        {
            get => (string)GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        public HyperlinkSpan()
        {
            TextDecorations = TextDecorations.Underline;
            // Url is read when the tap happens, not when the recognizer is built, so a later
            // binding or assignment still applies.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () => await Launcher.OpenAsync(Url)) });
        }
    }
}
