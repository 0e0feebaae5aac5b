using System;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using MorseCode.ViewModels;
using MorseCode.Services.Learning;

namespace MorseCode.Views.Learning
{
	[Xamarin.Forms.Xaml.XamlFilePath("Views\\Learning\\StartLearning.xaml")]
	public partial class StartLearning : ContentView
	{
		bool designCustomLevelIsOpening = false;

		public LearningViewModel ViewModel => (BindingContext as LearningViewModel);

		public StartLearning()
		{
			InitializeComponent();
		}

		public void BindingContextSet()
		{
			switch (ViewModel.MorseQuestionPresentationType)
			{
				case MorseQuestionPresentationType.DisplayOnScreen:
					RadioSilentMode.IsChecked = true;
					break;

				case MorseQuestionPresentationType.PlayOnSpeaker:
					RadioListeningMode.IsChecked = true;
					break;

				case MorseQuestionPresentationType.Both:
				// Unknown values fall back to the "both" option so one radio in the group is
				// always checked.
				default:
					RadioNormalMode.IsChecked = true;
					break;
			}

			switch (ViewModel.GenerateQuestionsType)
			{
				case GenerateQuestionType.MorseToText:
					RadioMorseToText.IsChecked = true;
					break;

				case GenerateQuestionType.TextToMorse:
					RadioTextToMorse.IsChecked = true;
					break;

				case GenerateQuestionType.Both:
				default:
					RadioBothDirections.IsChecked = true;
					break;
			}

			RadioMultipleChoicesAnswer.IsChecked = ViewModel.MultipleChoiceQuestion;
			// Exactly one answer radio is checked: multiple choice wins over the single-button
			// flag, and written is checked only when both flags are false.
			RadioWrittenAnswer.IsChecked = (!ViewModel.MultipleChoiceQuestion && !ViewModel.UseSingleButtonForEnteringAnswer);
			RadioSendAnswer.IsChecked = (!ViewModel.MultipleChoiceQuestion && ViewModel.UseSingleButtonForEnteringAnswer);
		}

		void SelectedMorsePresentationTypeChanged(object sender, EventArgs e)
		{
			// Checking a radio in BindingContextSet, or before a context exists, raises these
			// handlers; a missing view model is ignored.
			if (ViewModel == null) return;
			if (RadioNormalMode.IsChecked)
			{
				ViewModel.MorseQuestionPresentationType = MorseQuestionPresentationType.Both;
			}
			else if (RadioSilentMode.IsChecked)
			{
				ViewModel.MorseQuestionPresentationType = MorseQuestionPresentationType.DisplayOnScreen;
			}
			else if (RadioListeningMode.IsChecked)
			{
				ViewModel.MorseQuestionPresentationType = MorseQuestionPresentationType.PlayOnSpeaker;
			}
		}
		void SelectedDirectionChanged(object sender, EventArgs e)
		{
			if (ViewModel == null) return;
			if (RadioMorseToText.IsChecked)
			{
				ViewModel.GenerateQuestionsType = GenerateQuestionType.MorseToText;
			}
			else if (RadioTextToMorse.IsChecked)
			{
				ViewModel.GenerateQuestionsType = GenerateQuestionType.TextToMorse;
			}
			else if (RadioBothDirections.IsChecked)
			{
				ViewModel.GenerateQuestionsType = GenerateQuestionType.Both;
			}
		}
		void SelectedAnswersTypeChanged(object sender, EventArgs e)
		{
			if (ViewModel == null) return;
			// Both flags are written from the radios, so choosing multiple choice also clears the
			// single-button flag and the two never end up true together.
			ViewModel.MultipleChoiceQuestion = RadioMultipleChoicesAnswer.IsChecked;
			ViewModel.UseSingleButtonForEnteringAnswer = RadioSendAnswer.IsChecked;
		}

		async void DesignCustomLevel(object sender, EventArgs e)
		{
			// Guards against a second tap while the modal push is still awaiting; without it,
			// repeated taps would stack several designer dialogs.
			if (designCustomLevelIsOpening) return;
			if (ViewModel == null || !ViewModel.IsInitialized) return;

			designCustomLevelIsOpening = true;

			var designCustomLevelDialog = new DesignCustomLevel(ViewModel);
			await Shell.Current.Navigation.PushModalAsync(designCustomLevelDialog);

			// Cleared once the push completes, not when the dialog closes, so the designer can be
			// opened again after it is dismissed.
			designCustomLevelIsOpening = false;
		}
	}
}
