/*
 * Xamarin.Forms content view whose layout is declared in XAML that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CurrentSessionResults : ContentView
    {
        public CurrentSessionResults()
        {
            // Builds the XAML-declared child elements, which must exist before any code uses them.
            InitializeComponent();
        }
    }
}
