/*
 * Builds the learning start screen in code and keeps three radio button groups in step with a
 * LearningViewModel taken from the binding context. InitializeComponent creates the controls,
 * binds labels and buttons to view model properties and commands, and attaches the handlers.
 * BindingContextSet copies the view model's choices into the radios and must run once the view
 * model is assigned. After that, each group's handler writes radio changes back to the view model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using MorseCode.ViewModels;
using MorseCode.Services.Learning;
using MorseCode.Resources;

namespace MorseCode.Views.Learning
{
	[Xamarin.Forms.Xaml.XamlFilePath("Views\\Learning\\StartLearning.xaml")]
	public partial class StartLearning : ContentView
	{
		/// <summary>
		/// True while the custom level dialog is being pushed, so a second click during the await
		/// is ignored.
		/// </summary>
		bool designCustomLevelIsOpening = false;

		RadioButton RadioNormalMode;
		RadioButton RadioSilentMode;
		RadioButton RadioListeningMode;
		RadioButton RadioMorseToText;
		RadioButton RadioTextToMorse;
		RadioButton RadioBothDirections;
		RadioButton RadioWrittenAnswer;
		RadioButton RadioMultipleChoicesAnswer;
		RadioButton RadioSendAnswer;
		Button designCustomLevelButton;

		/// <summary>
		/// Null when the binding context is unset or of another type; every handler checks for
		/// this.
		/// </summary>
		public LearningViewModel ViewModel => (BindingContext as LearningViewModel);

		public StartLearning()
		{
			InitializeComponent();
		}

		public void BindingContextSet()
		{
			// Unknown values fall back to the normal mode, the same as Both.
			switch (ViewModel.MorseQuestionPresentationType)
			{
				case MorseQuestionPresentationType.DisplayOnScreen:
					RadioSilentMode.IsChecked = true;
					break;

				case MorseQuestionPresentationType.PlayOnSpeaker:
					RadioListeningMode.IsChecked = true;
					break;

				case MorseQuestionPresentationType.Both:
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

			// Two flags give three choices: multiple choice wins, and otherwise the single-button
			// flag picks send over written, so false and true check the send radio.
			RadioMultipleChoicesAnswer.IsChecked = ViewModel.MultipleChoiceQuestion;
			RadioWrittenAnswer.IsChecked = (!ViewModel.MultipleChoiceQuestion && !ViewModel.UseSingleButtonForEnteringAnswer);
			RadioSendAnswer.IsChecked = (!ViewModel.MultipleChoiceQuestion && ViewModel.UseSingleButtonForEnteringAnswer);
		}

		void SelectedMorsePresentationTypeChanged(object sender, EventArgs e)
		{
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
		/// <summary>
		/// Reverse of that mapping: a written answer sets both flags false, so the choice
		/// round-trips through BindingContextSet.
		/// </summary>
		void SelectedAnswersTypeChanged(object sender, EventArgs e)
		{
			if (ViewModel == null) return;
			ViewModel.MultipleChoiceQuestion = RadioMultipleChoicesAnswer.IsChecked;
			ViewModel.UseSingleButtonForEnteringAnswer = RadioSendAnswer.IsChecked;
		}

		async void DesignCustomLevel(object sender, EventArgs e)
		{
			if (designCustomLevelIsOpening) return;
			// Opening is refused until the view model reports that it is initialized.
			if (ViewModel == null || !ViewModel.IsInitialized) return;

			designCustomLevelIsOpening = true;

			var designCustomLevelDialog = new DesignCustomLevel(ViewModel);
			await Shell.Current.Navigation.PushModalAsync(designCustomLevelDialog);

			// Cleared once the push completes, so the button works again.
			designCustomLevelIsOpening = false;
		}

		/// <summary>
		/// Binding paths are relative to the binding context, so they resolve only once the view
		/// model is assigned.
		/// </summary>
		void InitializeComponent()
		{
			var levelTitleLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			levelTitleLabel.SetBinding(Label.TextProperty, "Level.DisplayTitle", stringFormat: Strings.LevelNumber);

			var decrementLevelButton = new Button { Text = "<" };
			decrementLevelButton.SetBinding(Button.CommandProperty, nameof(LearningViewModel.DecrementLevelCommand));

			var customLevelLabel = new Label { Text = Strings.CustomLevelShort, HorizontalOptions = LayoutOptions.Center };
			customLevelLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(LearningViewModel.IsCustomLevel));

			var incrementLevelButton = new Button { Text = ">" };
			incrementLevelButton.SetBinding(Button.CommandProperty, nameof(LearningViewModel.IncrementLevelCommand));

			designCustomLevelButton = new Button { Text = Strings.DesignCustomLevel };
			designCustomLevelButton.Clicked += DesignCustomLevel;

			var customLevelHintLabel = new Label { Text = Strings.ChooseCharsForLearning };
			customLevelHintLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(LearningViewModel.IsCustomLevel));

			var cancelCustomLevelButton = new Button { Text = Strings.CancelCustomLevel };
			cancelCustomLevelButton.SetBinding(VisualElement.IsVisibleProperty, nameof(LearningViewModel.IsCustomLevel));
			cancelCustomLevelButton.SetBinding(Button.CommandProperty, nameof(LearningViewModel.CancelCustomLevelCommand));

			var newItemsView = new CollectionView { HeightRequest = 120 };
			newItemsView.SetBinding(ItemsView.ItemsSourceProperty, "Level.ItemsNewInThisLevel");

			var levelInformationLabel = new Label();
			levelInformationLabel.SetBinding(Label.TextProperty, nameof(LearningViewModel.CurrentLevelInformation));

			RadioNormalMode = new RadioButton { Content = Strings.LearningModeNormal, GroupName = "LearningMode" };
			RadioSilentMode = new RadioButton { Content = Strings.LearningModeSilent, GroupName = "LearningMode" };
			RadioListeningMode = new RadioButton { Content = Strings.LearningModeListeningExcercise, GroupName = "LearningMode" };

			RadioMorseToText = new RadioButton { Content = Strings.DirectionMorseToText, GroupName = "LearningDirection" };
			RadioTextToMorse = new RadioButton { Content = Strings.DirectionTextToMorse, GroupName = "LearningDirection" };
			RadioBothDirections = new RadioButton { Content = Strings.BothDirections, GroupName = "LearningDirection" };

			RadioWrittenAnswer = new RadioButton { Content = Strings.TypeAnswers, GroupName = "AnswerMode" };
			RadioMultipleChoicesAnswer = new RadioButton { Content = Strings.SelectAnswer, GroupName = "AnswerMode" };
			RadioSendAnswer = new RadioButton { Content = Strings.SingleButtonForSending, GroupName = "AnswerMode" };

			foreach (var radio in new[] { RadioNormalMode, RadioSilentMode, RadioListeningMode })
			{
				radio.CheckedChanged += SelectedMorsePresentationTypeChanged;
			}
			foreach (var radio in new[] { RadioMorseToText, RadioTextToMorse, RadioBothDirections })
			{
				radio.CheckedChanged += SelectedDirectionChanged;
			}
			foreach (var radio in new[] { RadioWrittenAnswer, RadioMultipleChoicesAnswer, RadioSendAnswer })
			{
				radio.CheckedChanged += SelectedAnswersTypeChanged;
			}

			var startLearningButton = new Button { Text = Strings.StartLearning };
			startLearningButton.SetBinding(Button.CommandProperty, nameof(LearningViewModel.StartLearningCommand));

			Content = new ScrollView
			{
				Content = new StackLayout
				{
					Padding = new Thickness(10),
					Children =
					{
						new StackLayout
						{
							Orientation = StackOrientation.Horizontal,
							Children = { decrementLevelButton, levelTitleLabel, incrementLevelButton }
						},
						customLevelLabel,
						designCustomLevelButton,
						customLevelHintLabel,
						cancelCustomLevelButton,
						newItemsView,
						levelInformationLabel,
						new StackLayout
						{
							Orientation = StackOrientation.Horizontal,
							Children = { RadioNormalMode, RadioSilentMode, RadioListeningMode }
						},
						new StackLayout
						{
							Orientation = StackOrientation.Horizontal,
							Children = { RadioMorseToText, RadioTextToMorse, RadioBothDirections }
						},
						new StackLayout
						{
							Orientation = StackOrientation.Horizontal,
							Children = { RadioWrittenAnswer, RadioMultipleChoicesAnswer, RadioSendAnswer }
						},
						startLearningButton
					}
				}
			};
		}
	}
}
