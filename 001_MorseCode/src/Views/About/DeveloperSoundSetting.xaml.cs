/*
 * Lets a developer edit sound delay values through a view model that serves as binding context and
 * loads its delays from settings on construction. Each text change asks the view model to recheck
 * validity. Confirm saves only when AtLeastOneDelayIsInvalid is false, and Cancel saves nothing;
 * both then navigate back.
 */
using System;
using System.Threading.Tasks;
using MorseCode.Resources;
using MorseCode.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.About
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeveloperSoundSetting
    {
        public DeveloperSoundSetting()
        {
            Services.Logger.SetPage("DeveloperSoundSetting");

            // ViewModel reads BindingContext, so this must be assigned before
            // LoadDelaysFromSettings runs.
            BindingContext = new DeveloperSoundSettingsViewModel();
            InitializeComponent();
             
            ViewModel.LoadDelaysFromSettings();
        }

        public DeveloperSoundSettingsViewModel ViewModel => BindingContext as DeveloperSoundSettingsViewModel;

        protected override void OnAppearing()
        {
            // Runs on every appearance, including when the page is shown again later.
            Services.Logger.SetPage("DeveloperSoundSetting");
            base.OnAppearing();
        }

        async void ConfirmChoice(object sender, EventArgs e)
        {
            // Invalid values are discarded without notice, and the page still navigates back.
            if (!ViewModel.AtLeastOneDelayIsInvalid)
            {
                ViewModel.UpdateDelaysInSettings();
            }

            await ReturnToDevelopersInfoPage();
        }

        async void Cancel(object sender, EventArgs e)
        {
            await ReturnToDevelopersInfoPage();
        }

        private async Task ReturnToDevelopersInfoPage()
        {
            try
            {
                await Shell.Current.Navigation.PopAsync();
            }
            catch(Exception e)
            {
                Services.Logger.LogError($"PopAsync failed in DeveloperSoundSetting. Trying to go back using GoToAsync as a workaround.", e);

                // If PopAsync throws, the error is logged and navigation falls back to the
                // absolute "//settings" route.
                await Shell.Current.GoToAsync("//settings");
            }
        }

        void DelayValueChanged(object sender, TextChangedEventArgs e)
        {
            ViewModel.DelaysValidityCouldHaveChanged();
        }
    }
}
