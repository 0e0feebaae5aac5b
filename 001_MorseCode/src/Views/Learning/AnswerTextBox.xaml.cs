/*
 * Routes typed and on-screen Morse input into the answer entry at the cursor, and submits the
 * answer by running the view model's evaluate command when it can execute. Separators are passed
 * through to the small keyboard, and OnViewAppearing reapplies the dot/dash swap setting.
 */
using MorseCode.ViewModels;
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.Services.Settings;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning
{
	public partial class AnswerTextBox : StackLayout
	{
		/// <summary>
		/// Exactly one keyboard flag is true: phones and tablets get the big one.
		/// </summary>
		public bool UseBigMorseKeyboard => PlatformHelper.IsPhoneOrTablet;

		public bool UseSmallMorseKeyboard => !UseBigMorseKeyboard;

		public string CharsSeparator
		{
			// Separators are stored on the small keyboard only.
			get => smallMorseKeyboard.CharsSeparator;
			set => smallMorseKeyboard.CharsSeparator = value;
		}

		public string WordsSeparator
		{
			get => smallMorseKeyboard.WordsSeparator;
			set => smallMorseKeyboard.WordsSeparator = value;
		}


		private LearningViewModel ViewModel => BindingContext as LearningViewModel;

		public AnswerTextBox()
		{
			InitializeComponent();
		}

		public void AddCharacter(string character)
		{
			answerEntry.AddTextToCursorPosition(character);
		}

		public void DeleteCharacter()
		{
			answerEntry.DeleteCharFromCursorPosition();
		}

		public void FocusWithRespectingSoftKeyboardSettings()
		{
			answerEntry.FocusWithRespectingSoftKeyboardSettings();
		}



		private void MorseKeyboard_CharacterInserted(object sender, CharacterInsertedEventArgs e)
		{
			AddCharacter(e.Character);
		}

		private void MorseKeyboard_CharacterDeleted(object sender, EventArgs e)
		{
			DeleteCharacter();
		}



		void AnswerEntered(object sender, EventArgs e)
		{
			// Nothing happens if the binding context is not a LearningViewModel or the command
			// refuses.
			if (ViewModel?.EvaluateTextAnswerCommand != null && ViewModel.EvaluateTextAnswerCommand.CanExecute(null))
			{
				ViewModel?.EvaluateTextAnswerCommand.Execute(null);
			}
		}

		public void OnViewAppearing()
		{
			// Settings are read fresh on each call, so changes apply when the view next appears.
			var settings = new ApplicationSettings(new SettingsRepository());
			smallMorseKeyboard.SwitchDothAndDashButtons = settings.SwitchDotAndDashButtonsPosition;
		}
	}
}
