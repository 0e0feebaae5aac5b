/*
 * Backs a settings view that edits the normal and Farnsworth speeds in words per minute through a
 * SettingsViewModel taken from its BindingContext. A layout method sizes the first column of both
 * speed grids together. A tap handler opens a separate custom speed editor as a modal page. Two
 * prompt handlers ask for a typed number and write any returned value back to the view model.
 */
using System;
using System.Runtime.CompilerServices;
using MorseCode.Resources;
using MorseCode.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Settings
{
	public partial class StandardSpeedEditor : ContentView
	{
		public StandardSpeedEditor()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Re-read from BindingContext on each access, so it follows later binding context changes.
		/// </summary>
		public SettingsViewModel ViewModel => this.BindingContext as SettingsViewModel;

		/// <summary>
		/// Both grids always get the same first-column width, either a fixed 250 by default or
		/// automatic.
		/// </summary>
		public void SetLayoutByScreenSize(bool isBigScreen, double firstColumnSizeOnBigScreen = 250)
		{
			if (isBigScreen)
			{
				this.speedSettingsGrid.ColumnDefinitions[0] = new ColumnDefinition
				{
					Width = new GridLength(firstColumnSizeOnBigScreen, GridUnitType.Absolute),
				};

				this.farnsworthSpeedSettingsGrid.ColumnDefinitions[0] = new ColumnDefinition
				{
					Width = new GridLength(firstColumnSizeOnBigScreen, GridUnitType.Absolute),
				};
            }
			else
			{
				this.speedSettingsGrid.ColumnDefinitions[0] = new ColumnDefinition
				{
					Width = new GridLength(0, GridUnitType.Auto),
				};

				this.farnsworthSpeedSettingsGrid.ColumnDefinitions[0] = new ColumnDefinition
				{
					Width = new GridLength(0, GridUnitType.Auto),
				};

				// Forces the labels to re-measure after their column switches from a fixed width
				// back to automatic sizing.
				ControlsHelper.InvalidateMeasure(this.labelSpeedInWpm);
				ControlsHelper.InvalidateMeasure(this.labelFarnsworthSpeedInWpm);
			}
		}

		/// <summary>
		/// Set before the modal push and cleared once it finishes, so repeated taps during the push
		/// open only one editor page.
		/// </summary>
		private bool customizeSpeedIsOpening;

		private async void CustomizeSpeed(object sender, EventArgs e)
		{
			if (this.customizeSpeedIsOpening)
			{
				return;
			}

			this.customizeSpeedIsOpening = true;

			var viewModel = new CustomSpeedEditorViewModel();
			// The saved speed is loaded before the page is built, so the editor opens with the
			// stored values.
			viewModel.LoadSpeedFromSettings();

			var page = new CustomSpeedEditorPage(viewModel);

			await Shell.Current.Navigation.PushModalAsync(page);

			this.customizeSpeedIsOpening = false;
		}

		/// <summary>
		/// Walks up the Parent chain from this view and returns the first Page ancestor, or null
		/// when the view has no Page above it.
		/// </summary>
		private Page? TryGetPage()
		{
			Element? current = this;

			while (current is not null)
			{
				if (current is Page page)
				{
					return page;
				}

				current = current.Parent;
			}

			return null;
		}

		private async void SetWordsPerMinuteValue(object sender, EventArgs e)
		{
			// The bounds are the normal-speed slider's Minimum and Maximum.
			int? newValue = await SettingsViewModel.DisplayPromptAndTryGetValue(
				this.TryGetPage(),
				Strings.SpeedInWpm,
				ViewModel.SpeedInWordsPerMinute,
				SettingsViewModel.MinWordsPerMinute,
				SettingsViewModel.MaxWordsPerMinute);

			// A null result leaves the current speed unchanged.
			if (newValue.HasValue)
			{
				this.ViewModel.SpeedInWordsPerMinute = newValue.Value;
			}
		}

		private async void SetFarnsworthSpeedValue(object sender, EventArgs e)
		{
			// The bounds are the Farnsworth slider's range in the XAML.
			int? newValue = await SettingsViewModel.DisplayPromptAndTryGetValue(
				this.TryGetPage(),
				Strings.FarnsworthSpeedInWpm,
				ViewModel.FarnsworthSpeedInWordsPerMinute,
				SettingsViewModel.MinFarnsworth,
				SettingsViewModel.MaxFarnsworth);

			if (newValue.HasValue)
			{
				this.ViewModel.FarnsworthSpeedInWordsPerMinute = newValue.Value;
			}
		}
	}
}
