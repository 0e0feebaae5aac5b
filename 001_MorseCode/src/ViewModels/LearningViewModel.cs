/*
 * Runs a learning session as a state machine: start dialog, presenting a question, evaluating the
 * answer, showing the evaluation, and results. OnAppearing loads the levels from settings.
 * Starting creates a LearningService, loads the weights of the last session and shows the level
 * dialog before the first question. Each question is presented (played through view delegates when
 * set), timed, evaluated and followed by the next one, either on request or after a delay.
 * Stopping shows and stores the results and weights. Every state change refreshes all bindings and
 * raises StateChanged, and the level and option properties write straight to settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.Services.Learning;
using MorseCode.Services.Players;
using MorseCode.Services.Players.SendingSpeed;
using MorseCode.Services.Settings;
using MorseCode.ValueConverters;
using MorseCode.Views.Learning;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace MorseCode.ViewModels
{
	public class LearningViewModel : ViewModelBase
	{
		/// <summary>
		/// The flow runs StartDialog, PresentingQuestion, EvaluatingAnswer, AnswerEvaluated and
		/// back to PresentingQuestion; stopping after answered questions goes to Results, and back
		/// from Results returns to StartDialog.
		/// </summary>
		public enum State { StartDialog, PresentingQuestion, EvaluatingAnswer, AnswerEvaluated, Results }

		public class LearningStateChangedEventArgs : EventArgs
		{
			public State OldState { get; set; }
		}

		public class AnswerEvaluatedEventArgs : EventArgs
		{
			public int? AutoCloseDialogInMs { get; set; }
		}

		public event EventHandler<LearningStateChangedEventArgs> StateChanged;
		/// <summary>
		/// Raised once per evaluation; AutoCloseDialogInMs is null when the next question waits for
		/// the user.
		/// </summary>
		public event EventHandler<AnswerEvaluatedEventArgs> AnswerEvaluated;

		private readonly IApplicationSettings settings;
		private readonly IToast toast;
		private readonly IConfirmationDialog confirmationDialog = new DefaultConfirmationDialog();
		/// <summary>
		/// Session time, paused together with the learning service's stopwatch while the page is
		/// hidden.
		/// </summary>
		private readonly ActivityStopwatch sessionStopwatch = new ActivityStopwatch();
		private LearningService learningService;
		private LearningLevel level;
		private LearningLevel introducedLevel;
		private string loadedMorseCodeVersion;
		private string answer;
		private bool isAnswerEvaluatedAsCorrect;
		/// <summary>
		/// Read by the answer countdown, which stops counting down while the page is hidden.
		/// </summary>
		private bool pageIsVisible;

		public LearningViewModel(IApplicationSettings settings, IToast toast)
		{
			this.settings = settings;
			this.toast = toast;

			// The playing result is ignored; any end of playback marks the question as fully
			// presented.
			SoundPlayingFinishedCallback = result => QuestionHasBeenFullyPresented();

			// With multiple executions disabled, another tap while the async command is running is
			// ignored.
			StartLearningCommand = new AsyncCommand(StartLearningAsync, allowsMultipleExecutions: false);
			NextLevelCommand = new AsyncCommand(GoToNextLevelAsync, allowsMultipleExecutions: false);
			StopLearningCommand = new AsyncCommand(StopLearningAsync, allowsMultipleExecutions: false);
			// Guarded so that a stray tap in another state can't skip a question that is being
			// answered.
			NextQuestionCommand = new Command(() => { if (CurrentState == State.AnswerEvaluated) NextQuestion(); });
			EvaluateTextAnswerCommand = new Command(() => Evaluate(Answer));
			EvaluateMultipleChoiceAnswerCommand = new Command<string>(Evaluate);
			ShowLearningSettingsCommand = new Command(() => SetState(State.StartDialog));
			// LearningLevelsService exists only after OnAppearing has initialized, hence the
			// guard.
			DecrementLevelCommand = new Command(() => { if (IsInitialized) Level = LearningLevelsService.GetPreviousLevel(Level); });
			IncrementLevelCommand = new Command(() => { if (IsInitialized) Level = LearningLevelsService.GetNextLevel(Level); });
			// Leaving a custom level goes back to the standard level number saved in settings.
			CancelCustomLevelCommand = new Command(() => { if (IsInitialized) Level = LearningLevelsService.CreateStandardLevel(settings.LearningLevelNumber); });
		}

		public ICommand StartLearningCommand { get; }
		public ICommand NextQuestionCommand { get; }
		public ICommand NextLevelCommand { get; }
		public ICommand StopLearningCommand { get; }
		public ICommand EvaluateTextAnswerCommand { get; }
		public ICommand EvaluateMultipleChoiceAnswerCommand { get; }
		public ICommand ShowLearningSettingsCommand { get; }
		public ICommand DecrementLevelCommand { get; }
		public ICommand IncrementLevelCommand { get; }
		public ICommand CancelCustomLevelCommand { get; }

		public Action FocusAnswerEntryDelegate { get; set; }
		public Func<Task> PlayMorseCodeOnSpeakerDelegate { get; set; }
		public Action StopPlayingDelegate { get; set; }
		public Action<PlayingResult> SoundPlayingFinishedCallback { get; }

		public State CurrentState { get; private set; } = State.StartDialog;
		public bool IsInitialized { get; private set; }
		public LearningLevelsService LearningLevelsService { get; private set; }

		public LearningLevel Level
		{
			get => level;
			set
			{
				// An invalid custom level is ignored without notice, and the current level stays.
				if (value is CustomLearningLevel customLevel && !customLevel.IsValid)
				{
					return;
				}

				if (SetProperty(ref level, value))
				{
					// Custom levels save their characters by meaning; standard levels clear those
					// and save their number; a null level leaves settings unchanged.
					if (value is CustomLearningLevel)
					{
						settings.LearningLevelCustomCharacters = value.Items.Select(item => item.Meaning).ToList();
					}
					else if (value != null)
					{
						settings.LearningLevelCustomCharacters = null;
						settings.LearningLevelNumber = value.LevelNumber;
					}

					// An empty name tells bindings that every property may have changed.
					OnPropertyChanged(string.Empty);
				}
			}
		}

		public bool IsCustomLevel => Level is CustomLearningLevel;

		/// <summary>
		/// For example, 5 letters and 1 number give the "more" letters text and the "one" numbers
		/// text, joined by a comma; zero counts are left out.
		/// </summary>
		public string CurrentLevelInformation => Level == null ? null : string.Join(", ", new[]
		{
			FormatCount(Level.LettersCount, Strings.LettersOne, Strings.LettersTwoToFour, Strings.LettersMore),
			FormatCount(Level.NumbersCount, Strings.NumbersOne, Strings.NumbersTwoToFour, Strings.NumbersMore),
			FormatCount(Level.OtherCharactersCount, Strings.OtherCharactersOne, Strings.OtherCharactersTwoToFour, Strings.OtherCharactersMore)
		}.Where(text => text != null));

		public bool HasLevelIntroductionMessage => Level?.HasLevelIntroductionMessage == true;
		public string LevelIntroductionMessage => Level?.LevelIntroductionMessage;
		public string MnemonicHelpText => MorseCodeVersionHelper.GetMorseCodeVersionFromSettings(settings)?.GetMnemonicHelpText();
		public bool NewCodesForThisLevelHaveMnemonic => Level != null && Level.ItemsNewInThisLevel.Any(item => !string.IsNullOrEmpty(item.Mnemonics)) && !string.IsNullOrEmpty(MnemonicHelpText);

		public MorseQuestionPresentationType MorseQuestionPresentationType
		{
			get => settings.MorseQuestionPresentationType;
			set { settings.MorseQuestionPresentationType = value; OnPropertyChanged(nameof(MorseQuestionPresentationType)); }
		}

		public GenerateQuestionType GenerateQuestionsType
		{
			get => settings.LearningQuestionType;
			set { settings.LearningQuestionType = value; OnPropertyChanged(nameof(GenerateQuestionsType)); }
		}

		public bool MultipleChoiceQuestion
		{
			get => settings.MultipleChoiceQuestionsEnabled;
			set { settings.MultipleChoiceQuestionsEnabled = value; OnPropertyChanged(nameof(MultipleChoiceQuestion)); }
		}

		public bool UseSingleButtonForEnteringAnswer
		{
			get => settings.UseSingleButtonForEnteringAnswer;
			set { settings.UseSingleButtonForEnteringAnswer = value; OnPropertyChanged(nameof(UseSingleButtonForEnteringAnswer)); }
		}

		public TimerMode TimerMode => settings.LearningTimerMode;
		public bool EvaluateAnswersImmediatelyWithoutConfirmation => settings.EvaluateAnswersImmediatelyWithoutConfirmation;
		public bool UseVibrationsInsteadOfSound => settings.UseVibrationsForLearning;
		public IMorseSpeed Speed { get; private set; }
		public int ToneFrequency => settings.ToneFrequency;
		public double Volume => settings.Volume;
		public double NoiseAmount => settings.NoiseAmount;
		public int SamplesPerSecond => settings.SamplesPerSecond;

		public bool IsOnStartDialog => CurrentState == State.StartDialog;
		public bool IsLearningInProgress => IsPresentingQuestion || IsEvaluatingAnswer;
		public bool IsOnResultsPage => CurrentState == State.Results;
		public bool IsPresentingQuestion => CurrentState == State.PresentingQuestion;
		public bool IsEvaluatingAnswer => CurrentState == State.EvaluatingAnswer || CurrentState == State.AnswerEvaluated;
		public bool ShowNextQuestionButton => CurrentState == State.AnswerEvaluated;
		/// <summary>
		/// GetNextLevel returning the same level is taken to mean there is no next level.
		/// </summary>
		public bool ShowNextLevelButton => Level != null && LearningLevelsService.GetNextLevel(Level) != Level;
		public bool IsAnswerEvaluatedAsCorrect => CurrentState == State.AnswerEvaluated && isAnswerEvaluatedAsCorrect;
		public bool IsAnswerEvaluatedAsIncorrect => CurrentState == State.AnswerEvaluated && !isAnswerEvaluatedAsCorrect;

		/// <summary>
		/// Outside a running question this is null, so the question properties clear on the start
		/// dialog and on the results page.
		/// </summary>
		private Question CurrentQuestion => IsLearningInProgress ? learningService?.CurrentQuestion : null;

		public int CurrentQuestionNumber { get; private set; }
		public bool CurrentQuestionHasBeenFullyPresented { get; private set; }
		public bool CurrentQuestionTypeIsMorseToText => CurrentQuestion?.QuestionType == QuestionType.MorseToText;
		public bool IsExpectingAnswerInMorse => CurrentQuestion?.QuestionType == QuestionType.TextToMorse;
		/// <summary>
		/// True only when the expected Morse answer itself contains the internal separator.
		/// </summary>
		public bool AnswerCanContainCharSeparator => IsExpectingAnswerInMorse && CurrentQuestion.CorrectAnswer.Contains(MorseCodeItem.MorseCodeInternalSeparator);
		public bool SoundPlayerIsVisible => CurrentQuestionTypeIsMorseToText && MorseQuestionPresentationType != MorseQuestionPresentationType.DisplayOnScreen;
		/// <summary>
		/// A Morse question played only on the speaker keeps its text hidden until the answer has
		/// been evaluated.
		/// </summary>
		public bool IsQuestionTextVisible => CurrentQuestion != null
			&& (!CurrentQuestionTypeIsMorseToText || MorseQuestionPresentationType != MorseQuestionPresentationType.PlayOnSpeaker || CurrentState == State.AnswerEvaluated);

		public string QuestionText => CurrentQuestion?.Text;
		/// <summary>
		/// The internal separator is shown as the user's letter separator before the marks are
		/// converted for the screen.
		/// </summary>
		public string QuestionTextFormatted => CurrentQuestionTypeIsMorseToText
			? PeriodsToDotsConverter.ConvertDotsAndDashesToScreenRepresentation(QuestionText.Replace(MorseCodeItem.MorseCodeInternalSeparator.ToString(), learningService.CharacterSeparator))
			: QuestionText;
		public string QuestionSubTitle => CurrentQuestion == null ? null : (CurrentQuestionTypeIsMorseToText ? Strings.DirectionMorseToText : Strings.DirectionTextToMorse);
		public IEnumerable<string> PossibleAnswers { get; private set; }
		public int CountdownForAnswerSeconds { get; private set; }

		public string Answer
		{
			get => answer;
			set
			{
				if (SetProperty(ref answer, value))
				{
					OnPropertyChanged(nameof(AnswerContainsInvalidCharacters));

					// With immediate evaluation, typing is evaluated as soon as the service
					// reports the text as correct, or as no longer the beginning of the correct
					// answer.
					if (EvaluateAnswersImmediatelyWithoutConfirmation && IsPresentingQuestion && !string.IsNullOrEmpty(value)
						&& (learningService.IsAnswerCorrect(value) || !learningService.IsBeginningOfCorrectAnswer(value)))
					{
						Evaluate(value);
					}
				}
			}
		}

		/// <summary>
		/// Only Morse answers are validated, so text answers are never flagged.
		/// </summary>
		public bool AnswerContainsInvalidCharacters => IsExpectingAnswerInMorse
			&& !new MorseTextValidator(!AnswerCanContainCharSeparator) { CharacterSeparator = learningService.CharacterSeparator }.Validate(Answer);

		public FormattedString MessageForIncorrectAnswer { get; private set; }
		public string MnemonicsAfterIncorrectAnswer { get; private set; }

		public LearningSessionResultsViewModel LearningSessionResultsViewModel { get; private set; }

		public async Task OnAppearing()
		{
			pageIsVisible = true;
			// Speed is read again on each appearance, so changed settings apply to the next
			// playback.
			Speed = settings.Speed;

			// Levels reload on the first appearance or after the Morse code version changes in
			// settings, but only on the start dialog, so a running session keeps its levels.
			if (CurrentState == State.StartDialog && (!IsInitialized || settings.MorseCodeVersionJsonFileName != loadedMorseCodeVersion))
			{
				loadedMorseCodeVersion = settings.MorseCodeVersionJsonFileName;
				LearningLevelsService = await new MorseCodeVersionHelper().GetMorseCodeLevelsLearningServiceFromSettings(settings);
				Level = MorseCodeVersionHelper.GetCurrentLearningLevelFromSettings(LearningLevelsService, settings);
				IsInitialized = true;
			}

			// Refreshes every binding, since settings may have changed while the page was hidden.
			OnPropertyChanged(string.Empty);
		}

		public void OnDisappearing()
		{
			pageIsVisible = false;
			// Both stopwatches pause and playback stops; OnAppearing doesn't resume them,
			// ResumeStopwatch does.
			learningService?.PauseStopwatch();
			sessionStopwatch.PauseStopwatch();
			StopPlayingDelegate?.Invoke();
		}

		public void ResumeStopwatch()
		{
			learningService?.ResumeStopwatch();
			sessionStopwatch.ResumeStopwatch();
		}

		/// <summary>
		/// Returns true when the press is handled here; false on the start dialog leaves it to the
		/// page.
		/// </summary>
		public bool HandleBackButtonPressed()
		{
			switch (CurrentState)
			{
				case State.StartDialog:
					return false;

				case State.Results:
					SetState(State.StartDialog);
					return true;

				default:
					// During a session the user is asked first; the question runs without being
					// awaited.
					ConfirmStopLearning();
					return true;
			}
		}

		public void HandleKeyPressed(string key)
		{
			// Enter ("\r") moves on after an evaluation.
			if (CurrentState == State.AnswerEvaluated && key == "\r")
			{
				NextQuestion();
			}
			else if (IsPresentingQuestion && MultipleChoiceQuestion)
			{
				// Keys are compared with the offered answers ignoring case, so pressing "a" picks
				// "A".
				var possibleAnswer = PossibleAnswers?.FirstOrDefault(item => string.Equals(item, key, StringComparison.CurrentCultureIgnoreCase));
				if (possibleAnswer != null)
				{
					Evaluate(possibleAnswer);
				}
			}
		}

		private async void ConfirmStopLearning()
		{
			if (await confirmationDialog.DisplayDialogAsync(Strings.StopLearning, Strings.AreYouSureToStopLearning))
			{
				await StopLearningAsync();
			}
		}

		private async Task StartLearningAsync()
		{
			// Needs loaded levels and the start dialog; repeated starts during a session are
			// ignored.
			if (!IsInitialized || !IsOnStartDialog)
			{
				return;
			}

			// The weights stay null when loading fails, and the session starts without them.
			WeightsForCharactersDictionary weights = null;
			try
			{
				var repository = await LearningSessionsRepository.GetInstanceAsync();
				weights = await repository.GetWeightsFromLastLearning();
			}
			catch (Exception ex)
			{
				Logger.LogError("Loading weights for learning failed.", ex);
			}

			learningService = new LearningService(Level)
			{
				GerateQuestionType = GenerateQuestionsType,
				CharacterSeparator = settings.LettersSeparator
			};
			learningService.StartWithLevel(Level, weights);

			CurrentQuestionNumber = 0;
			// The level dialog is awaited before the session stopwatch starts, so the time spent
			// reading it isn't counted.
			await ShowNewLevelIntroductionAsync();
			sessionStopwatch.Start();
			NextQuestion();
		}

		private async Task GoToNextLevelAsync()
		{
			var nextLevel = LearningLevelsService.GetNextLevel(Level);
			// Moving to the next level is allowed only while a question is presented and a further
			// level exists.
			if (!IsPresentingQuestion || nextLevel == Level)
			{
				return;
			}

			Level = nextLevel;
			// The Level property changes first, which saves the level to settings, and then the
			// running service moves on.
			learningService.GoToNextLevel(nextLevel);
			await ShowNewLevelIntroductionAsync();
			NextQuestion();
		}

		private async Task ShowNewLevelIntroductionAsync()
		{
			// The dialog is skipped when the level equals the last one introduced.
			if (LearningLevelsService.LevelsEquals(introducedLevel, Level))
			{
				return;
			}

			introducedLevel = Level;
			try
			{
				await PlatformHelper.ShowPopupAsync<object>(new NewLevelDialog { BindingContext = this });
			}
			catch (Exception ex)
			{
				// A failed dialog is only logged, and learning goes on.
				Logger.LogError("Showing the new level dialog failed.", ex);
			}
		}

		private async Task StopLearningAsync()
		{
			if (!IsLearningInProgress)
			{
				return;
			}

			StopPlayingDelegate?.Invoke();

			// With no answered question there is nothing to save, so the session ends directly on
			// the start dialog.
			if (learningService.History.Count == 0)
			{
				SetState(State.StartDialog);
				return;
			}

			// Time is null only if the session stopwatch never started, and then zero is used.
			var results = learningService.GetResults(sessionStopwatch.Time ?? TimeSpan.Zero);
			LearningSessionResultsViewModel = new LearningSessionResultsViewModel(settings, results);
			// Results are shown before saving, so a failed save only logs and shows a toast.
			SetState(State.Results);

			try
			{
				var repository = await LearningSessionsRepository.GetInstanceAsync();
				await repository.SaveAsync(results);
				await repository.SaveWeightsFromLastLearning(learningService.WeightsForCharacters);
			}
			catch (Exception ex)
			{
				Logger.LogError("Saving the learning session failed.", ex);
				toast?.Show(ex.Message);
			}
		}

		private void NextQuestion()
		{
			// Stops any sound still playing for the previous question.
			StopPlayingDelegate?.Invoke();

			learningService.GenerateQuestion();
			CurrentQuestionNumber++;
			CurrentQuestionHasBeenFullyPresented = false;
			// The countdown starts again from the settings value for each question.
			CountdownForAnswerSeconds = settings.TimeLimitForAnswerSeconds;
			PossibleAnswers = MultipleChoiceQuestion ? learningService.GetPossibleAnswersOrderedAlphabetically() : null;
			// The field is set directly, so the empty answer neither triggers immediate evaluation
			// nor sends its own notice; SetState refreshes all bindings.
			answer = string.Empty;
			SetState(State.PresentingQuestion);

			// When the question is played on the speaker, it counts as presented only once
			// playback calls SoundPlayingFinishedCallback; otherwise it counts at once.
			if (SoundPlayerIsVisible && PlayMorseCodeOnSpeakerDelegate != null)
			{
				PlayMorseCodeOnSpeakerDelegate();
			}
			else
			{
				QuestionHasBeenFullyPresented();
			}

			// Multiple choice has no entry to focus.
			if (!MultipleChoiceQuestion)
			{
				FocusAnswerEntryDelegate?.Invoke();
			}
		}

		private void QuestionHasBeenFullyPresented()
		{
			// Ignores a late playback callback after the state has moved on, and a second call for
			// the same question.
			if (!IsPresentingQuestion || CurrentQuestionHasBeenFullyPresented)
			{
				return;
			}

			CurrentQuestionHasBeenFullyPresented = true;
			learningService.QuestionHasBeenFullyPresented();
			OnPropertyChanged(nameof(CurrentQuestionHasBeenFullyPresented));

			if (TimerMode != TimerMode.Off)
			{
				// The captured number lets a timer left from an earlier question end itself;
				// StartTimer repeats while the callback returns true.
				var questionNumber = CurrentQuestionNumber;
				Device.StartTimer(TimeSpan.FromSeconds(1), () =>
				{
					if (questionNumber != CurrentQuestionNumber || !IsPresentingQuestion)
					{
						return false;
					}

					// While the page is hidden the countdown holds but the timer keeps ticking;
					// for example, a 10-second limit ends after 10 visible ticks.
					if (pageIsVisible)
					{
						CountdownForAnswerSeconds--;
						OnPropertyChanged(nameof(CountdownForAnswerSeconds));
					}

					if (CountdownForAnswerSeconds > 0)
					{
						return true;
					}

					// In the other non-off modes, reaching zero only stops the timer; this mode
					// evaluates the answer as incorrect because of the timeout.
					if (TimerMode == TimerMode.OnDisplayNextQuestion)
					{
						SetState(State.EvaluatingAnswer);
						learningService.EvaluateAnswerAsIncorrectBecauseOfTimeout();
						ShowEvaluation(false, Strings.AnswerIsIncorrectBecauseOfTimeout, true);
					}

					return false;
				});
			}
		}

		private void Evaluate(string userAnswer)
		{
			// Blank answers, and answers given outside PresentingQuestion, are ignored, so a
			// double tap evaluates only once.
			if (!IsPresentingQuestion || string.IsNullOrWhiteSpace(userAnswer))
			{
				return;
			}

			// EvaluatingAnswer is set before the service call, so the view already leaves the
			// question state.
			SetState(State.EvaluatingAnswer);
			StopPlayingDelegate?.Invoke();

			var isCorrect = learningService.EvaluateAnswer(userAnswer);
			// Whether to move on automatically depends on the settings for correct and for
			// incorrect answers.
			ShowEvaluation(isCorrect, Strings.AnswerIsIncorrect, isCorrect ? settings.ShowNextQuestionAfterCorrectAnswer : settings.ShowNextQuestionAfterIncorrectAnswer);
		}

		private async void ShowEvaluation(bool isCorrect, string messageForIncorrectAnswer, bool showNextQuestionAutomatically)
		{
			var question = learningService.CurrentQuestion;
			isAnswerEvaluatedAsCorrect = isCorrect;
			// For a wrong answer the message is followed by the correct answer, converted for the
			// screen when it is Morse.
			MessageForIncorrectAnswer = isCorrect ? null : new FormattedString
			{
				Spans =
				{
					new Span { Text = messageForIncorrectAnswer + Environment.NewLine },
					new Span
					{
						Text = question.QuestionType == QuestionType.TextToMorse
							? PeriodsToDotsConverter.ConvertDotsAndDashesToScreenRepresentation(question.CorrectAnswerForDisplay)
							: question.CorrectAnswerForDisplay
					}
				}
			};
			// Mnemonics are shown only after a wrong answer, and only when the question has an
			// item.
			MnemonicsAfterIncorrectAnswer = isCorrect ? null : question.Item?.Mnemonics;
			SetState(State.AnswerEvaluated);

			// Correct answers move on after 1000 ms and incorrect ones after 3000 ms; null keeps
			// the evaluation on screen until the user continues.
			int? autoCloseDialogInMs = showNextQuestionAutomatically ? (isCorrect ? 1000 : 3000) : (int?)null;
			AnswerEvaluated?.Invoke(this, new AnswerEvaluatedEventArgs { AutoCloseDialogInMs = autoCloseDialogInMs });

			if (autoCloseDialogInMs.HasValue)
			{
				var questionNumber = CurrentQuestionNumber;
				await Task.Delay(autoCloseDialogInMs.Value);
				// After the delay it moves on only if the user hasn't already gone to another
				// question or state.
				if (questionNumber == CurrentQuestionNumber && CurrentState == State.AnswerEvaluated)
				{
					NextQuestion();
				}
			}
		}

		private void SetState(State newState)
		{
			var oldState = CurrentState;
			CurrentState = newState;
			OnPropertyChanged(string.Empty);
			// Change notices go out before StateChanged, which carries the old state.
			StateChanged?.Invoke(this, new LearningStateChangedEventArgs { OldState = oldState });
		}

		private static string FormatCount(int count, string one, string twoToFour, string more)
		{
			if (count == 0)
			{
				return null;
			}

			// For example, 1 uses one, 3 uses twoToFour and 7 uses more, each getting the count as
			// {0}; zero returns null, which CurrentLevelInformation drops.
			return string.Format(count == 1 ? one : (count <= 4 ? twoToFour : more), count);
		}
	}
}
