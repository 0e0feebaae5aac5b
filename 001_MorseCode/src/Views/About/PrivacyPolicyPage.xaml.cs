/*
 * XAML-compiled page that passes its name to Logger.SetPage when constructed and again whenever it
 * appears.
 */
using MorseCode.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.About
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicyPage : ContentPage
    {
        public PrivacyPolicyPage()
        {
            Logger.SetPage(nameof(PrivacyPolicyPage));

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // The constructor runs once per instance, but the same page can appear again later.
            Logger.SetPage(nameof(PrivacyPolicyPage));

            base.OnAppearing();
        }
    }
}
