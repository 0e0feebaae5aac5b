/*
 * Hosts the Q codes list: the constructor builds a view model from settings and a toast service
 * and binds it before loading the XAML. On each appearance the page stores the current section,
 * refreshes the view model's Q-codes version and sound settings, then awaits loading of the codes.
 * Search text goes through the view model's search command, and a swipe opens the Morse codes list
 * except on Windows.
 */
using System;
using System.Windows.Input;
using MorseCode.Services;
using MorseCode.Services.Settings;
using MorseCode.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QCodesListPage : ContentPage
	{
		public QCodesListViewModel ViewModel { get; set; }
		public ICommand ShowInfoCommand { get; set; }

		public QCodesListPage()
		{
			Logger.SetPage(nameof(QCodesListPage));

			ShowInfoCommand = new Command(() => ShowInfo());

			var applicationSettings = new ApplicationSettings(new SettingsRepository());

			var toast = DependencyService.Get<IToast>();
			ViewModel = new QCodesListViewModel(applicationSettings, toast);

			// Set before InitializeComponent, so XAML bindings find the view model as they are
			// created.
			BindingContext = ViewModel;

			ForceLayout();

			InitializeComponent();
		}

		protected override async void OnAppearing()
		{
			Logger.SetPage(nameof(QCodesListPage));

			base.OnAppearing();

			var applicationSettings = new ApplicationSettings(new SettingsRepository());

			applicationSettings.CurrentApplicationSection = CurrentApplicationSection.QCodesList;

			ViewModel.QCodesVersion = MorseCodeVersionHelper.GetQCodesVersionFromSettings(applicationSettings);

			ViewModel.UpdateSoundSettings();

			// Because of ConfigureAwait(false), code added after this await may not run on the UI
			// thread.
			await ViewModel.EnsureQCodesAreLoaded().ConfigureAwait(false);
		}

		protected override void OnDisappearing()
		{
			ViewModel?.OnPageDisappearing();

			base.OnDisappearing();
		}

		private void SearchTextChanged(object sender, TextChangedEventArgs e)
		{
			var searchText = ((SearchBar)sender).Text;

			// The search command runs only for text it accepts.
			if (ViewModel.SearchCommand.CanExecute(searchText))
			{
				ViewModel.SearchCommand.Execute(searchText);
			}
		}

		private void ShowInfo() =>
			DisplayAlert(MorseCode.Resources.Strings.WhatAreQCodesTitle, MorseCode.Resources.Strings.WhatAreQCodesText, MorseCode.Resources.Strings.OK);

		private async void SwipedToAnotherTab(object sender, EventArgs e)
		{
			if (PlatformHelper.IsWindows)
			{
				return;
			}

			await Shell.Current.GoToAsync("//morseCodesList");
		}
	}
}
