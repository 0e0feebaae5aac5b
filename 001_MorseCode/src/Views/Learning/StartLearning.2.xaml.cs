/*
 * Builds the learning start screen in code, with level navigation, custom-level controls, three
 * radio groups and a start button bound to the view model.
 */
using MorseCode.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StartLearning : ContentView
	{
		public StartLearning()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Bindings are string paths, so they resolve only once a BindingContext is assigned.
		/// </summary>
		void InitializeComponent()
		{
			var levelTitleLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			levelTitleLabel.SetBinding(Label.TextProperty, "Level.DisplayTitle");

			var decrementLevelButton = new Button { Text = "<" };
			decrementLevelButton.SetBinding(Button.CommandProperty, nameof(LearningViewModel.DecrementLevelCommand));

			var customLevelLabel = new Label { Text = "Custom level", HorizontalOptions = LayoutOptions.Center };
			customLevelLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(LearningViewModel.IsCustomLevel));

			var incrementLevelButton = new Button { Text = ">" };
			incrementLevelButton.SetBinding(Button.CommandProperty, nameof(LearningViewModel.IncrementLevelCommand));

			designCustomLevelButton = new Button { Text = "Design custom level" };
			designCustomLevelButton.SetBinding(VisualElement.IsVisibleProperty, nameof(LearningViewModel.IsCustomLevel));

			var customLevelHintLabel = new Label { Text = "Design the items of your custom level." };
			customLevelHintLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(LearningViewModel.IsCustomLevel));

			var cancelCustomLevelButton = new Button { Text = "Cancel custom level" };
			cancelCustomLevelButton.SetBinding(VisualElement.IsVisibleProperty, nameof(LearningViewModel.IsCustomLevel));
			cancelCustomLevelButton.SetBinding(Button.CommandProperty, nameof(LearningViewModel.CancelCustomLevelCommand));

			var newItemsView = new CollectionView { HeightRequest = 120 };
			newItemsView.SetBinding(ItemsView.ItemsSourceProperty, "Level.ItemsNewInThisLevel");

			var levelInformationLabel = new Label();
			levelInformationLabel.SetBinding(Label.TextProperty, nameof(LearningViewModel.CurrentLevelInformation));

			RadioNormalMode = new RadioButton { Content = "Normal", GroupName = "LearningMode" };
			RadioSilentMode = new RadioButton { Content = "Silent", GroupName = "LearningMode" };
			RadioListeningMode = new RadioButton { Content = "Listening", GroupName = "LearningMode" };

			RadioMorseToText = new RadioButton { Content = "Morse to text", GroupName = "LearningDirection" };
			RadioTextToMorse = new RadioButton { Content = "Text to Morse", GroupName = "LearningDirection" };
			RadioBothDirections = new RadioButton { Content = "Both directions", GroupName = "LearningDirection" };

			RadioWrittenAnswer = new RadioButton { Content = "Written", GroupName = "AnswerMode" };
			RadioMultipleChoicesAnswer = new RadioButton { Content = "Multiple choices", GroupName = "AnswerMode" };
			RadioSendAnswer = new RadioButton { Content = "Send", GroupName = "AnswerMode" };

			var startLearningButton = new Button { Text = "Start" };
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
