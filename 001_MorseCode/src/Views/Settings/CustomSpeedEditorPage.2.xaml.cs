/*
 * Connects the custom speed editor page's confirm and cancel events to the view model's save and
 * cancel commands, and uses a flag so that a confirm after cancel does not save.
 */
using System;
using MorseCode.ViewModels;
using Xamarin.Forms;

// ReSharper disable AssignNullToNotNullAttribute

namespace MorseCode.Views.Settings
{
    public partial class CustomSpeedEditorPage
    {
        /// <summary>
        /// Once Cancel sets this to true, ConfirmChoice skips the save command, even if the confirm
        /// event fires after it.
        /// </summary>
        private bool _userExplicitlyClickedCancel;

        public CustomSpeedEditorPage()
        {
            this.InitializeComponent();
        }

        private void ConfirmChoice(object sender, EventArgs e)
        {
            CustomSpeedEditorViewModel viewModel = this.ViewModel;

            // Nothing is saved when no view model is bound.
            if (viewModel != null && !this._userExplicitlyClickedCancel)
            {
                viewModel.SaveCustomSpeedCommand.Execute(null);
            }
        }

        private void Cancel(object sender, EventArgs e)
        {
            this._userExplicitlyClickedCancel = true;

            CustomSpeedEditorViewModel viewModel = this.ViewModel;

            if (viewModel is null)
            {
                return;
            }

            viewModel.CancelCommand.Execute(null);
        }

        private void CustomSpeedValueChanged(object? sender, TextChangedEventArgs e)
        {
        }
    }
}
