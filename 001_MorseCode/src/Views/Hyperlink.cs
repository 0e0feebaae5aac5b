/*
 * A label that opens its Url through the Essentials launcher when tapped.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MorseCode.Views
{
    public class Hyperlink : Label
    {
        public static readonly BindableProperty UrlProperty =
            BindableProperty.Create(nameof(Url), typeof(string), typeof(Hyperlink), null);

        public string Url
        {
            get => (string)GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        public Hyperlink()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OpenUrl) });
        }

        /// <summary>
        /// Runs from the tap command; a null or empty Url is skipped, so the launcher is only
        /// called with an address.
        /// </summary>
        private async void OpenUrl()
        {
            if (!string.IsNullOrEmpty(Url))
            {
                await Launcher.OpenAsync(Url);
            }
        }
    }
}
