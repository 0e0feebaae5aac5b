/*
 * Opens a modal editor for a custom speed, building a fresh view model loaded from settings on
 * each tap; a flag ignores further taps while the page push is still awaited.
 */
using System;
using MorseCode.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Settings
{
	public partial class CustomSpeedEditor : ContentView
	{
		public SettingsViewModel ViewModel => (BindingContext as SettingsViewModel);

		private bool customizeSpeedIsOpening = false;

		public CustomSpeedEditor()
		{
			this.InitializeComponent();
		}

		private async void CustomizeSpeed(object sender, EventArgs e)
		{
			if (this.customizeSpeedIsOpening)
			{
				return;
			}
			this.customizeSpeedIsOpening = true;

			CustomSpeedEditorViewModel customSpeedEditorViewModel = new CustomSpeedEditorViewModel();
			// Loaded before the page is built, so the editor opens showing the stored speed.
			customSpeedEditorViewModel.LoadSpeedFromSettings();

			CustomSpeedEditorPage customSpeedEditorPage = new CustomSpeedEditorPage(customSpeedEditorViewModel);

			await Shell.Current.Navigation.PushModalAsync(customSpeedEditorPage);

			// Cleared once the push finishes, letting a later tap open the editor again.
			this.customizeSpeedIsOpening = false;
		}
	}
}
