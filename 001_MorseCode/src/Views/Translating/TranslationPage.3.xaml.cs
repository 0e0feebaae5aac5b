using System;
using Xamarin.Forms;
using MorseCode.Services;
using MorseCode.Services.Settings;
using MorseCode.ViewModels;
using Xamarin.Essentials;

namespace MorseCode.Views.Translating
{
	public partial class TranslationPage
	{
		private async void Page_Initialized(object sender, EventArgs e)
		{
			Logger.SetPage(nameof(TranslationPage));

			SetInitialButtonsSizes();
			SizeChanged += WindowSizeChanged;
			Application.Current.RequestedThemeChanged += RequestedThemeChanged;
			UpdateHighlightTextColor();

			var settingsRepository = new SettingsRepository();

			var applicationSettings = new ApplicationSettings(settingsRepository);
			viewModel.MorseCodeVersion = MorseCodeVersionHelper.GetMorseCodeVersionFromSettings(applicationSettings);
			viewModel.QCodesVersion = MorseCodeVersionHelper.GetQCodesVersionFromSettings(applicationSettings);

			// Separators and keyboards are set up only after this await, and since the handler is
			// async void, the page can show and respond before that happens.
			await viewModel.EnsureMorseCodesAreLoaded();
			viewModel.UpdateSeparatorsSettings();
			viewModel.QCodesTranslationEnabled = applicationSettings.TranslateQCodes;

			// Both keyboards must get the same settings, because either one can be shown depending
			// on the page size.
			morseKeyboard.SwitchDothAndDashButtons = applicationSettings.SwitchDotAndDashButtonsPosition;
			bigMorseKeyboard.SwitchDothAndDashButtons = applicationSettings.SwitchDotAndDashButtonsPosition;

			TryReceiveTextSharedForTranslation();

			applicationSettings.CurrentApplicationSection = CurrentApplicationSection.Translate;
			morseKeyboard.CharsSeparator = applicationSettings.LettersSeparator;
			morseKeyboard.WordsSeparator = applicationSettings.WordsSeparator;

			bigMorseKeyboard.CharsSeparator = applicationSettings.LettersSeparator;
			bigMorseKeyboard.WordsSeparator = applicationSettings.WordsSeparator;

			// Subscribed last so that view model changes made during setup do not reach the
			// handler.
			viewModel.PropertyChanged += ViewModelPropertyChanged;
		}

		private async void Page_Disposing(object sender, EventArgs args)
		{
			DisposeRememberingProgressTimer();
			// Each unsubscription here mirrors a subscription made in Page_Initialized.
			SizeChanged -= WindowSizeChanged;
			Application.Current.RequestedThemeChanged -= RequestedThemeChanged;
			viewModel.PropertyChanged -= ViewModelPropertyChanged;

			// Pausing if the play was in progress.
			if (viewModel != null && viewModel.CanPausePlaying)
			{
				var pauseAfterRequestingPermission = false;

				if (viewModel.LastPlayerOutput == TranslationViewModel.PlayerOutputType.Flashlight)
				{
					// On Android we can't turn off the flashlight if a required permission is denied.
					// Therefore we need to check if the permisson was denied and if so, not to invoke the PausePlayingCommand.
					var status = await Permissions.CheckStatusAsync<Permissions.Flashlight>().ConfigureAwait(false);
					// Any status other than Granted skips the pause, so playback keeps running
					// after the page is disposed.
					if (status != PermissionStatus.Granted)
					{
						pauseAfterRequestingPermission = true;
					}
				}

				if (!pauseAfterRequestingPermission)
				{
					// Because of ConfigureAwait(false) in the flashlight branch, this may run off
					// the UI thread.
					viewModel.PausePlayingCommand.Execute(null);
				}
			}
		}

		enum TranslatorButtonsSize
		{
			Small,
			Medium,
			MediumNarrow,
			Big
		}
	}
}
