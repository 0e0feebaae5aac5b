/*
 * Connects the learning question view to its LearningViewModel. After the binding context is set,
 * BindingContextSet gives the view model delegates that focus the answer box and start or stop the
 * morse player, and passes the same view model to three child views. OnViewAppearing subscribes to
 * keyboard and view-model events and reads the dot/dash swap setting. OnPageDisappearing removes
 * those subscriptions, releases the player and stops the evaluation animation, so each appearing
 * call needs a matching disappearing call or handlers pile up. Morse keyboard events are forwarded
 * into the answer box.
 */
using MorseCode.Services.Players;
using MorseCode.Services.Settings;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Questions : ContentView
    {
        public Questions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Phones and tablets get the big on-screen morse keyboard; every other platform gets the
        /// small one.
        /// </summary>
        public bool UseBigMorseKeyboard => PlatformHelper.IsPhoneOrTablet;

        public bool UseSmallMorseKeyboard => !UseBigMorseKeyboard;

        public bool PreferButtonsAtScreenBottom => !PlatformHelper.IsWindows;

        /// <summary>
        /// Both column layouts are created once and swapped in ViewModelPropertyChanged rather than
        /// rebuilt on each change.
        /// </summary>
        public ColumnDefinitionCollection ColumnsForNextButtonVisible { get; private set; } = ColumnDefinitionHelper.CreateTwoClumnsDefintion();
        public ColumnDefinitionCollection ColumnsForNextButtonNotVisible { get; private set; } = ColumnDefinitionHelper.CreateOneOnltColumnsDefintion();

        /// <summary>
        /// This is null when BindingContext is not a LearningViewModel. BindingContextSet and
        /// OnViewAppearing use it without a check, so they need the binding context to be assigned
        /// first.
        /// </summary>
        private ViewModels.LearningViewModel ViewModel => BindingContext as ViewModels.LearningViewModel;

        public void BindingContextSet()
        {
            ViewModel.FocusAnswerEntryDelegate = () => answerTextBox?.FocusWithRespectingSoftKeyboardSettings();
            ViewModel.PlayMorseCodeOnSpeakerDelegate = () => morsePlayer.PlayAsync();
            ViewModel.StopPlayingDelegate = () => morsePlayer.StopPlaying();

            answerTextBox.BindingContext = ViewModel;
            answerChoiceButtons.BindingContext = ViewModel;
            answerEvaluationView.BindingContext = ViewModel;
        }

        public void OnViewAppearing()
        {
            KeyboardController.KeyPressed += OnKeyPressed;
            ViewModel.AnswerEvaluated += OnAnswerEvaluated;
            ViewModel.StateChanged += OnStateChanged;
            ViewModel.PropertyChanged += ViewModelPropertyChanged;

            // The player reports the end of playback to the view model through this callback,
            // which OnPageDisappearing clears again.
            morsePlayer.PlayingFinishedCallback = ViewModel.SoundPlayingFinishedCallback;

            // Settings are read again on every appearance, so a changed swap option takes effect
            // the next time the view appears.
            var settingsRepo = new SettingsRepository();
            var settings = new ApplicationSettings(settingsRepo);
            bigMorseKeyboard.SwitchDothAndDashButtons = settings.SwitchDotAndDashButtonsPosition;

            answerTextBox.OnViewAppearing();
        }

        public void OnPageDisappearing()
        {
            KeyboardController.KeyPressed -= OnKeyPressed;
            ViewModel.AnswerEvaluated -= OnAnswerEvaluated;
            ViewModel.StateChanged -= OnStateChanged;
            ViewModel.PropertyChanged -= ViewModelPropertyChanged;

            morsePlayer?.ReleaseResources();
            morsePlayer.PlayingFinishedCallback = null;

            answerEvaluationView?.InnerView?.StopAnimation();
        }

        private void OnKeyPressed(object sender, KeyEventArgs e)
        {
            ViewModel.HandleKeyPressed(e.KeyAsString);
        }

        private void OnAnswerEvaluated(object sender, ViewModels.LearningViewModel.AnswerEvaluatedEventArgs e)
        {
            // Focus moves to the next-question button only when that button is visible. The
            // evaluation animation starts in either case, using the auto-close delay carried by
            // the event.
            if (nextQuestionButton.IsVisible)
            {
                nextQuestionButton.Focus();
            }

            answerEvaluationView?.InnerView?.StartAnimationAsync(e.AutoCloseDialogInMs);
        }

        private void OnStateChanged(object sender, ViewModels.LearningViewModel.LearningStateChangedEventArgs e)
        {
            // Any change away from the AnswerEvaluated state stops the evaluation animation,
            // whatever the new state is.
            if ((e.OldState == ViewModels.LearningViewModel.State.AnswerEvaluated))
            {
                answerEvaluationView?.InnerView?.StopAnimation();
            }
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.ShowNextLevelButton))
            {
                NextLevelAndStopLearningGrid.ColumnDefinitions = ViewModel.ShowNextLevelButton
                    ? ColumnsForNextButtonVisible
                    : ColumnsForNextButtonNotVisible;
            }
        }

        private void WindowSizeChanged(object sender, EventArgs e)
        {
            // Uses this view's own Width and Height, not values taken from the event.
            bigMorseKeyboard.UpdateButtonsByWindowSize(Width, Height);
        }

        public void UpdateMorseKeyboardSettings(IApplicationSettings settings)
        {
            // The answer box and the big keyboard receive the same letter and word separators.
            if (answerTextBox != null)
            {
                answerTextBox.CharsSeparator = settings.LettersSeparator;
                answerTextBox.WordsSeparator = settings.WordsSeparator;
            }

            bigMorseKeyboard.CharsSeparator = settings.LettersSeparator;
            bigMorseKeyboard.WordsSeparator = settings.WordsSeparator;
        }

        private void MorseKeyboard_CharacterInserted(object sender, Views.CharacterInsertedEventArgs e)
        {
            // Characters entered on the morse keyboard are appended to the answer box.
            answerTextBox?.AddCharacter(e.Character);
        }

        private void MorseKeyboard_CharacterDeleted(object sender, EventArgs e)
        {
            answerTextBox?.DeleteCharacter();
        }
    }
}
