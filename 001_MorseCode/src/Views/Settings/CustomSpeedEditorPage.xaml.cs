/*
 * Page for editing the custom play speeds, bound to the view model passed to its constructor. Each
 * text change asks the view model to recheck validity. Confirm writes the speeds to settings only
 * when none is invalid, and both Confirm and Cancel navigate back to settings.
 */
namespace MorseCode.Views.Settings
{
    using System;
    using System.Threading.Tasks;
    using MorseCode.Services;
    using MorseCode.ViewModels;
    using Xamarin.Forms;

    /// <summary>
    /// An editor for the user to change the custom play speeds stored in settings.
    /// </summary>
    public partial class CustomSpeedEditorPage : ContentPage
    {
        /// <summary>
        /// Null when the binding context is not a CustomSpeedEditorViewModel, so the handlers below
        /// would then throw.
        /// </summary>
        public CustomSpeedEditorViewModel ViewModel => BindingContext as CustomSpeedEditorViewModel;

        public CustomSpeedEditorPage(CustomSpeedEditorViewModel viewModel)
        {
            Logger.SetPage(nameof(CustomSpeedEditorPage));

            // Set before InitializeComponent so the markup's bindings resolve against the view
            // model as soon as they are created.
            BindingContext = viewModel;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Repeated here because returning to an existing page does not rerun the constructor.
            Logger.SetPage(nameof(CustomSpeedEditorPage));
            base.OnAppearing();
        }

        private async void ConfirmChoice(object sender, EventArgs e)
        {
            // With any invalid value nothing is saved, yet the page still closes.
            if (!this.ViewModel.AtOneLeastCustomSpeedValueIsInvalid)
            {
                this.ViewModel.UpdateSpeedInSettings();
            }

            await this.ReturnToSettingsPage();
        }

        private async void Cancel(object sender, EventArgs e)
        {
            await this.ReturnToSettingsPage();
        }

        private async Task ReturnToSettingsPage()
        {
            try
            {
                // On failure, the absolute route "//settings" is used instead.
                await Shell.Current.Navigation.PopAsync();
            }
            catch (Exception e)
            {
                Logger.LogError("PopAsync failed in CustomSpeedEditorPage. Trying to go back using GoToAsync as a workaround.", e);
                await Shell.Current.GoToAsync("//settings");
            }
        }

        private void CustomSpeedValueChanged(object sender, TextChangedEventArgs e)
        {
            this.ViewModel.CustomSpeedValidityOrConsistencyCouldHaveChanged();
        }
    }
}
