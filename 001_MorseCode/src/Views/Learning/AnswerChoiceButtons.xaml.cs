/*
 * Code-behind for a Xamarin.Forms view laid out in build-compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnswerChoiceButtons : Xamarin.Forms.ContentView
    {
        public AnswerChoiceButtons()
        {
            // Creates the child elements declared in the XAML.
            this.InitializeComponent();
        }
    }
}
