/*
 * Xamarin.Forms view code-behind whose layout is loaded from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning.History.CharactersHistory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CharactersStatistics : ContentView
    {
        /// <summary>
        /// InitializeComponent builds the XAML-defined children; without it the view shows nothing.
        /// </summary>
        public CharactersStatistics() => InitializeComponent();
    }
}
