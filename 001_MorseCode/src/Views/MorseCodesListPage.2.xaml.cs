/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled ahead of time; the constructor only
 * loads that markup.
 */
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorseCodesListPage : ContentPage
    {
        public MorseCodesListPage()
        {
            // Builds the controls declared in the paired XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
