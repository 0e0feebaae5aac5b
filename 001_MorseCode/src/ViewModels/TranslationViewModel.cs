/*
 * Keeps the entered text and its translation to or from Morse in sync, plays the Morse side by
 * speaker, flashlight or vibrations with highlighted progress, and offers clipboard, file,
 * random-text and cipher actions. Setting Text may switch the direction and then runs
 * TranslateCommand, which can execute only after EnsureMorseCodesAreLoaded sets CodesAreLoaded;
 * Translate stores both Translation and translationResult. PlayAsync owns a
 * CancellationTokenSource and sends player progress to ReportPlayingProgress, which maps positions
 * through translationResult and rebuilds cached highlighted strings. Stop, pause and letter steps
 * cancel that token, await playTask, and then adjust PlayingPosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.Services.Players;
using MorseCode.Services.Players.SendingSpeed;
using MorseCode.Services.Settings;
using MorseCode.Services.SimpleCiphers;
using MorseCode.ValueConverters;
using MorseCode.Views.Translating;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MorseCode.ViewModels
{
    public class TranslationViewModel : ViewModelBase
    {
        #region Constants

        /// <summary>
        /// Length limit in characters, 15 * 1024 = 15360. Pasting a longer clipboard text asks for
        /// an extra confirmation, and the same limit is handed to the file loader in its options.
        /// </summary>
        private const int ShowWarningForTextsLongerThan = 15 * 1024;

        #endregion

        #region Private fields

        /// <summary>
        /// Read at the moment of use for separators, autodetection, the sharing format and player
        /// parameters. The constructor calls UpdateSeparatorsSettings right after storing it, so it
        /// has to be non-null.
        /// </summary>
        private IApplicationSettings settings;

        /// <summary>
        /// After loading, both translation services get the same code list, and TranslationService
        /// picks one of them by the current direction.
        /// </summary>
        private TranslationFromMorseService translationFromMorseService = new TranslationFromMorseService();
        private TranslationToMorseService translationToMorseService = new TranslationToMorseService();
        /// <summary>
        /// Adds Q-code meanings to a result, and only in Translate when translating from Morse. Its
        /// list is loaded only while QCodesTranslationEnabled is true.
        /// </summary>
        private QCodesTranslator qCodesTranslator = new QCodesTranslator();

        /// <summary>
        /// Versions that were last loaded into the services. EnsureMorseCodesAreLoaded compares
        /// their FileName with MorseCodeVersion and QCodesVersion to decide whether to reload; both
        /// start as null.
        /// </summary>
        private MorseCodeVersion loadedMorseCodeVersion;
        private QCodesVersion loadedQCodesVersion;

        /// <summary>
        /// Checks a whole text, not a single letter. It serves both TextContainsInvalidCharacters
        /// and autodetection, where any text it accepts is treated as Morse.
        /// </summary>
        private MorseTextValidator morseValidator = new MorseTextValidator(singleLetterOnly: false);

        private bool isBusy = false;
        /// <summary>
        /// Starts false, so TranslateCommand cannot execute, and TryTranslateText does nothing,
        /// until EnsureMorseCodesAreLoaded has finished.
        /// </summary>
        private bool codesAreLoaded = false;
        private bool qCodesTranslationEnabled = true;

        private IToast toastService;
        private ITextFileLoader textFileLoaderService;
        private ITextFileSaver textFileSaverService;
        /// <summary>
        /// Convert is used to turn Morse into its displayed or shared form. ConvertBack is applied
        /// to Morse input before translating and to pasted or loaded Morse text.
        /// </summary>
        private PeriodsToDotsConverter periodsToDotsConverter = new PeriodsToDotsConverter();
        /// <summary>
        /// Asks the user for confirmation before the clipboard replaces existing text, before long
        /// texts are pasted and before text is deleted.
        /// </summary>
        private IConfirmationDialog confirmationDialog = new DefaultConfirmationDialog();
        /// <summary>
        /// Stops the wrong-separator toast from repeating.
        /// EnableAgainShowingWarningWhenWrongSeparatorIsUsed clears it when the text is empty, on
        /// paste and after a separator change.
        /// </summary>
        private bool wrongSeparatorWarningWasDisplayed = false;

        /// <summary>
        /// Created anew by every PlayAsync that starts a player and set back to null when it
        /// returns. Cancelling it is the only way stop, pause and letter steps end a running
        /// playback.
        /// </summary>
        private CancellationTokenSource morsePlayerCts;

        /// <summary>
        /// The last started PlayAsync task. StopPlayingAsync and ChangePlayerPosition await it
        /// after cancelling, so later position updates do not race with the end of playback.
        /// </summary>
        private Task playTask = null;

        private bool isPlaying = false;
        private bool autoRepeat = false;
        private string playingProgress = null;
        private bool playingIsPaused = false;
        /// <summary>
        /// Index into the Morse side, meaning Text when translating from Morse and Translation
        /// otherwise. Resume and restart play from this index, so it is kept after a cancelled
        /// playback.
        /// </summary>
        private int playingPosition = 0;
        /// <summary>
        /// Color of the part of the text that has already been played, used for the first span in
        /// GetFormattedString.
        /// </summary>
        private Color playedTextColor = Color.Blue;

        /// <summary>
        /// Never assigned in the constructor, so it starts at the default enum value, ToMorse. This
        /// matches the initial placeholder text.
        /// </summary>
        private Direction translationDirection;

        private bool isTextVisible = true;
        private string text = null;
        private string textPlaceholder = Strings.EnterTextForTranslationToMorse;

        private bool isTranslationVisible = true;
        private string translation;
        /// <summary>
        /// Result of the last Translate call. ReportPlayingProgress uses it to map between
        /// positions in the Morse text and in the plain text.
        /// </summary>
        private TranslationResult translationResult;

        #endregion

        #region Public properties (without validation on change)

        /// <summary>
        /// These raise no change notification and trigger nothing on their own. A new version takes
        /// effect only at the next call to EnsureMorseCodesAreLoaded.
        /// </summary>
        public MorseCodeVersion MorseCodeVersion { get; set; }
        public QCodesVersion QCodesVersion { get; set; }

        #endregion

        #region Public properties

        public bool IsBusy
        {
            get => isBusy;
            private set => SetProperty(ref isBusy, value);
        }

        public bool CodesAreLoaded
        {
            get => codesAreLoaded;
            // TranslateCommand is re-queried after every change, so bound controls and
            // TryTranslateText see the loading state at once.
            private set => SetProperty(
                ref codesAreLoaded,
                value,
                onChanged: () =>
                {
                    ((Command)TranslateCommand).ChangeCanExecute();
                });
        }

        public bool QCodesTranslationEnabled
        {
            get => qCodesTranslationEnabled;
            // Toggling Q-codes translates the current text again when it is not empty and nothing
            // is playing. Turning it on does not load the Q-code list; that happens in
            // EnsureMorseCodesAreLoaded.
            set => SetProperty(
                ref qCodesTranslationEnabled,
                value,
                onChanged: () =>
                {
                    if (IsTextEditable && !string.IsNullOrEmpty(Text))
                    {
                        TryTranslateText();
                    }
                });
        }

        /// <summary>
        /// Chosen on every access, so switching the direction needs no reassignment. Note that
        /// Translate is where Q-code meanings are added, not the service.
        /// </summary>
        public ITranslationService TranslationService =>
            TranslationDirection == Direction.ToMorse ?
                (ITranslationService)translationToMorseService :
                (ITranslationService)translationFromMorseService;

        public bool IsPlaying
        {
            get => isPlaying;
            // Many derived flags depend on playing, so each one is re-raised here.
            // SwitchDirectionCommand is re-queried because its CanExecute is IsNotPlaying, and the
            // screen-on state is updated.
            private set => SetProperty(
                ref isPlaying,
                value,
                onChanged: () =>
                {
                    OnPropertyChanged(nameof(IsNotPlaying));
                    OnPropertyChanged(nameof(CanStartPlaying));
                    OnPropertyChanged(nameof(CanPausePlaying));
                    OnPropertyChanged(nameof(CanResumePlaying));
                    OnPropertyChanged(nameof(IsTextEditable));
                    OnPropertyChanged(nameof(SavingFilesButtonIsVisible));
                    OnPropertyChanged(nameof(CanLoadTextFromFile));
                    ((Command)SwitchDirectionCommand).ChangeCanExecute();
                    UpdateKeepScreenOnWhilePlaying();
                });
        }

        public bool AutoRepeat
        {
            get => autoRepeat;
            set => SetProperty(ref autoRepeat, value);
        }

        /// <summary>
        /// The following flags are all computed from IsPlaying and PlayingIsPaused. For example,
        /// while playing and paused, CanPausePlaying is false and CanResumePlaying is true.
        /// </summary>
        public bool IsNotPlaying => !IsPlaying;
        public bool CanStartPlaying => !IsPlaying;
        public bool CanPausePlaying => IsPlaying && !PlayingIsPaused;
        public bool CanResumePlaying => IsPlaying && PlayingIsPaused;
        public bool IsTextEditable => !IsPlaying;
        /// <summary>
        /// Remembered by PlayAsync even when there is nothing to play, so ResumePlayingAsync and
        /// ChangePlayerPosition restart with the same output.
        /// </summary>
        public PlayerOutputType LastPlayerOutput { get; private set; }

        public string PlayingProgress
        {
            get => playingProgress;
            set => SetProperty(ref playingProgress, value);
        }

        public bool PlayingIsPaused
        {
            get => playingIsPaused;
            // Pause and resume availability and the screen-on setting depend on this value, so
            // they are refreshed whenever it changes.
            set => SetProperty(
                ref playingIsPaused,
                value,
                onChanged: () =>
                {
                    OnPropertyChanged(nameof(CanPausePlaying));
                    OnPropertyChanged(nameof(CanResumePlaying));
                    UpdateKeepScreenOnWhilePlaying();
                });
        }

        public int PlayingPosition
        {
            get => playingPosition;
            set => SetProperty(ref playingPosition, value);
        }

        public Color PlayedTextColor
        {
            get => playedTextColor;
            // A new color invalidates both highlight caches, because a cached FormattedString
            // still holds the old color. Reporting progress again redraws at once; it does nothing
            // when not playing.
            set => SetProperty(
                ref playedTextColor,
                value,
                onChanged: () =>
                {
                    ClearFormattedOriginalTextCache();
                    ClearFormattedTranslatedTextCache();
                    ReportPlayingProgress(PlayingPosition);
                });
        }

        public Direction TranslationDirection
        {
            get => translationDirection;
            // A direction change refreshes the dependent flags and the placeholder but does not
            // translate. Callers such as SwitchDirection and the random-text generators call
            // TryTranslateText themselves.
            private set => SetProperty(
                ref translationDirection,
                value,
                onChanged: () =>
                {
                    OnPropertyChanged(nameof(TranslationDirectionAsString));
                    OnPropertyChanged(nameof(IsTranslatingFromMorse));
                    OnPropertyChanged(nameof(IsTranslatingToMorse));
                    OnPropertyChanged(nameof(TextContainsInvalidCharacters));
                    TextPlaceholder = GetPlaceholderTextForSelectedDirection();
                });
        }

        public string TranslationDirectionAsString =>
            TranslationDirection == Direction.ToMorse ?
                Strings.DirectionTextToMorse :
                Strings.DirectionMorseToText;

        public bool IsTranslatingFromMorse => TranslationDirection == Direction.FromMorse;
        public bool IsTranslatingToMorse => TranslationDirection == Direction.ToMorse;

        /// <summary>
        /// Any other Direction value gives a null placeholder.
        /// </summary>
        private string GetPlaceholderTextForSelectedDirection()
        {
            switch (translationDirection)
            {
                case Direction.ToMorse:
                    return Strings.EnterTextForTranslationToMorse;
                case Direction.FromMorse:
                    return Strings.EnterTextForTranslationFromMorse;
                default:
                    break;
            }
            return null;
        }

        public bool IsTextVisible
        {
            get => isTextVisible;
            set => SetProperty(ref isTextVisible, value);
        }

        public string Text
        {
            get => text;
            // Every edit translates again. Autodetection of the direction is done only when the
            // setting asks for it.
            set => SetText(value, autodetectDirection: settings.AutodetectTranslationDirection, autoTranslate: true);
        }

        /// <summary>
        /// Used by the Text setter and by SwapTextAndTranslation, which turns off both
        /// autodetection and translation. Ellipsis characters are replaced with three dots before
        /// the value is stored.
        /// </summary>
        private void SetText(string newText, bool autodetectDirection = false, bool autoTranslate = true)
        {
            if (newText.ContainsEllipsis())
            {
                newText = newText.ReplaceEllipsisWithThreeDots();
            }

            // The property name is passed explicitly because the call is made from this method and
            // not from the Text setter.
            SetProperty(
                ref text,
                newText,
                nameof(Text),
                onChanged: () =>
                {
                    // Autodetection runs before translating, so the translation below already uses
                    // the direction that fits the new text.
                    if (autodetectDirection)
                    {
                        AutodetectAndSwitchTranslationDirection(newText);
                    }

                    OnPropertyChanged(nameof(TextContainsInvalidCharacters));

                    if (autoTranslate)
                    {
                        TryTranslateText();
                    }
                });
        }

        /// <summary>
        /// Only Morse input is validated. When translating to Morse any text counts as valid here.
        /// </summary>
        public bool TextContainsInvalidCharacters =>
            TranslationDirection == Direction.FromMorse && !morseValidator.Validate(Text);

        public string TextPlaceholder
        {
            get => textPlaceholder;
            private set => SetProperty(ref textPlaceholder, value);
        }

        public bool IsTranslationVisible
        {
            get => isTranslationVisible;
            set => SetProperty(ref isTranslationVisible, value);
        }

        public string Translation
        {
            get => translation;
            private set
            {
                // Failures while setting the translation or rebuilding its formatted form are
                // logged rather than thrown to the binding.
                try
                {
                    SetProperty(ref translation, value, onChanged: OnTranslationChanged);
                }
                catch (Exception exception)
                {
                    LogTranslationSetterException(exception);
                }
            }
        }

        /// <summary>
        /// Updates the empty-translation flag, re-queries SaveTextToFileCommand, whose CanExecute
        /// needs a non-empty Translation, and rebuilds FormattedTranslation without any highlight.
        /// </summary>
        private void OnTranslationChanged()
        {
            OnPropertyChanged(nameof(TranslationIsNotEmpty));
            ((AsyncCommand)SaveTextToFileCommand).ChangeCanExecute();
            FormattedTranslation = GetFormattedTranslation(translation);
        }

        private void LogTranslationSetterException(Exception exception)
        {
            // A value of -1 marks a null translation or a missing span list in the logged details.
            var textLength = translation?.Length ?? -1;
            var spansCount = FormattedTranslation?.Spans?.Count ?? -1;
            var details = $"Text length: {textLength}, spans count: {spansCount}";
            Logger.LogError("Caught exception in Translation setter in TranslationViewModel:" + details, exception);
        }

        /// <summary>
        /// Only a Morse translation, which occurs when translating to Morse, is converted for
        /// sharing, and only if the user has not chosen simple dots and dashes. Plain-text
        /// translations are returned as they are.
        /// </summary>
        private string GetTranslationFormattedForSharing()
        {
            var translatedText = Translation;
            if (TranslationDirection == Direction.ToMorse && !settings.ShareTranslationUsingSimpleDotsAndDashes)
            {
                return periodsToDotsConverter.Convert(translatedText);
            }
            return translatedText;
        }

        private string ConvertPeriodsToDotsIfRequired(string text, bool isMorse)
        {
            if (isMorse)
            {
                return periodsToDotsConverter.Convert(text);
            }
            return text;
        }

        /// <summary>
        /// Highlight position that the current FormattedOriginalText was built for. Null means no
        /// highlight and -1 means nothing cached, so the next request rebuilds even when it asks
        /// for the same position.
        /// </summary>
        private int? lastCachedOriginalTextPosition = NotCachedPosition;
        private const int NotCachedPosition = -1;

        private void ClearFormattedOriginalTextCache()
        {
            lastCachedOriginalTextPosition = NotCachedPosition;
        }

        /// <summary>
        /// Returns cachedLastValue unchanged when it exists and was built for the same highlight
        /// position. For example, two progress reports at position 7 in a row return the same
        /// object, so nothing is rebuilt. The original text counts as Morse when translating from
        /// Morse.
        /// </summary>
        private FormattedString GetFormattedOriginalText(
            string text, int? highlightPosition = null, FormattedString cachedLastValue = null)
        {
            if (cachedLastValue != null && lastCachedOriginalTextPosition == highlightPosition)
            {
                return cachedLastValue;
            }

            var textIsMorse = TranslationDirection == Direction.FromMorse;
            lastCachedOriginalTextPosition = highlightPosition;
            return GetFormattedString(text, textIsMorse, highlightPosition);
        }

        private int? lastCachedTranslatedTextPosition = NotCachedPosition;

        private void ClearFormattedTranslatedTextCache()
        {
            lastCachedTranslatedTextPosition = NotCachedPosition;
        }

        /// <summary>
        /// Same caching as for the original text, but with its own position field. The translation
        /// counts as Morse when translating to Morse.
        /// </summary>
        private FormattedString GetFormattedTranslation(
            string text, int? highlightPosition = null, FormattedString cachedLastValue = null)
        {
            if (cachedLastValue != null && lastCachedTranslatedTextPosition == highlightPosition )
            {
                return cachedLastValue;
            }

            var textIsMorse = TranslationDirection == Direction.ToMorse;
            lastCachedTranslatedTextPosition = highlightPosition;
            return GetFormattedString(text, textIsMorse, highlightPosition);
        }

        private const string PutPlayingPositionIntoCorrectRangeErrorGroup = "PutPlayingPositionIntoCorrectRange";

        /// <summary>
        /// Clamps a highlight index to the range 0 to textLength and logs only once per error group
        /// when clamping was needed. For example, 12 with length 10 gives 10, and -3 gives 0.
        /// </summary>
        private int PutPlayingPositionIntoCorrectRange(int playingPosition, int textLength)
        {
            var correctValue = true;
            var originalValue = playingPosition;
            if (playingPosition < 0)
            {
                playingPosition = 0;
                correctValue = false;
            }
            if (playingPosition > textLength)
            {
                playingPosition = textLength;
                correctValue = false;
            }
            if (!correctValue)
            {
                var errorMessage = $"PutPlayingPositionIntoCorrectRange - value out of range. " +
                    $"playingPosition = {originalValue}, textLength = {textLength}, " +
                    $"TranslationDirection = {TranslationDirection}, OriginalTextLength = {Text?.Length ?? 0}, " +
                    $"TranslationLength = {Translation?.Length ?? 0}.";
                Logger.LogErrorJustOnce(PutPlayingPositionIntoCorrectRangeErrorGroup, errorMessage);
            }
            return playingPosition;
        }

        /// <summary>
        /// Builds the text as spans. An empty or null text gives an empty FormattedString, and no
        /// position gives one plain span. With a position, the part before it gets PlayedTextColor
        /// and the rest stays plain. For example, "abcdef" at 2 gives a colored "ab" and a plain
        /// "cdef"; at 0 only the plain span is added.
        /// </summary>
        protected FormattedString GetFormattedString(string text, bool isMorse, int? highlightPosition = null)
        {
            var result = new FormattedString();

            if (string.IsNullOrEmpty(text))
            {
                return result;
            }

            // Morse is converted to its display form first, so the clamping below and the
            // substrings are measured on the converted text.
            var textToUpdate = ConvertPeriodsToDotsIfRequired(text, isMorse);

            if (highlightPosition.HasValue)
            {
                highlightPosition = PutPlayingPositionIntoCorrectRange(highlightPosition.Value, textToUpdate.Length);
            }

            if (highlightPosition == null)
            {
                result.Spans.Add(new Span() { Text = textToUpdate });
                return result;
            }

            if (highlightPosition.Value > 0)
            {
                result.Spans.Add(new Span()
                {
                    TextColor = PlayedTextColor,
                    Text = textToUpdate.Substring(0, highlightPosition.Value)
                });
            }
            if (highlightPosition.Value < text.Length)
            {
                result.Spans.Add(new Span()
                {
                    Text = textToUpdate.Substring(highlightPosition.Value)
                });
            }
            return result;
        }

        private FormattedString formattedOriginalText = null;

        /// <summary>
        /// Bound by the view in place of Text. It is rebuilt during playback with a highlight and
        /// afterwards without one.
        /// </summary>
        public FormattedString FormattedOriginalText
        {
            get => formattedOriginalText;
            private set => SetProperty(
                ref formattedOriginalText,
                value,
                onChanged: () =>
                {
                });
        }

        private FormattedString formattedTranslation = null;

        public FormattedString FormattedTranslation
        {
            get => formattedTranslation;
            private set => SetProperty(
                ref formattedTranslation,
                value,
                onChanged: () =>
                {
                });
        }

        /// <summary>
        /// Both file actions are offered only on Windows and only when the matching service was
        /// injected. The buttons are also hidden while playing.
        /// </summary>
        public bool TranslationIsNotEmpty => !string.IsNullOrEmpty(Translation);

        public bool LoadingFilesIsSupported => PlatformHelper.IsWindows && textFileLoaderService != null;
        public bool SavingFilesIsSupported => PlatformHelper.IsWindows && textFileSaverService != null;

        public bool SavingFilesButtonIsVisible => SavingFilesIsSupported && IsTextEditable;

        public bool CanLoadTextFromFile => LoadingFilesIsSupported && IsTextEditable;
        #endregion

        #region Public commands

        /// <summary>
        /// All commands are created once in the constructor and never replaced. Several handlers
        /// cast them back to Command or AsyncCommand to re-query CanExecute.
        /// </summary>
        public ICommand TranslateCommand { get; private set; }
        public ICommand SwapTextAndTranslationCommand { get; private set; }
        public ICommand SwitchDirectionCommand { get; private set; }
        public ICommand CopyTranslationToClipboardCommand { get; private set; }
        public ICommand ShareTranslationCommand { get; private set; }
        public ICommand PasteTextFromClipboardCommand { get; private set; }
        public ICommand DeleteTextFromCommand { get; private set; }
        public ICommand GenerateRandomTextCommand { get; private set; }
        public ICommand GenerateRandomEnglishWordsCommand { get; private set; }
        public ICommand GenerateRandomCzechWordsCommand { get; private set; }
        public ICommand GenerateRandomSlovakWordsCommand { get; private set; }
        public ICommand GenerateRandomGermanWordsCommand { get; private set; }
        public ICommand GenerateRandomFrenchWordsCommand { get; private set; }
        public ICommand HideTextCommand { get; private set; }
        public ICommand ShowTextCommand { get; private set; }
        public ICommand HideTranslationCommand { get; private set; }
        public ICommand ShowTranslationCommand { get; private set; }
        public ICommand PlayWithSpeakerCommand { get; private set; }
        public ICommand PlayWithFlashlightCommand { get; private set; }
        public ICommand PlayWithVibrationsCommand { get; private set; }
        public ICommand PausePlayingCommand { get; private set; }
        public ICommand ResumePlayingCommand { get; private set; }
        public ICommand StopPlayingCommand { get; private set; }
        public ICommand MoveToNextLetterCommand { get; private set; }
        public ICommand MoveToPreviousLetterCommand { get; private set; }
        public ICommand LoadTextFromFileCommand { get; private set; }
        public ICommand SaveTextToFileCommand { get; private set; }
        public ICommand SwapDotsAndDashesCommand { get; private set; }
        public ICommand ReverseMorseCodesCommand { get; private set; }
        public ICommand AskForPasswordAndEncryptCommand { get; private set; }
        public ICommand AskForPasswordAndDecryptCommand { get; private set; }
        public ICommand OpenSaveMessageAsAudioFileDialogCommand { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// UpdateSeparatorsSettings runs before any command exists. Text is still null at that
        /// point, so it does not try to translate.
        /// </summary>
        public TranslationViewModel(IApplicationSettings settings, IToast toastService,
            ITextFileLoader textFileLoaderService, ITextFileSaver textFileSaverService)
        {
            this.settings = settings;
            this.toastService = toastService;
            this.textFileLoaderService = textFileLoaderService;
            this.textFileSaverService = textFileSaverService;

            UpdateSeparatorsSettings();

            TranslateCommand = new Command(Translate, () => CodesAreLoaded);
            SwitchDirectionCommand = new Command(
                SwitchDirection,
                () => IsNotPlaying);
            SwapTextAndTranslationCommand = new Command(
                SwapTextAndTranslation,
                () => IsNotPlaying);
            // These AsyncCommands are created with allowsMultipleExecutions set to false, so a
            // second tap while the first run is still awaiting does not start another.
            CopyTranslationToClipboardCommand = new AsyncCommand(CopyTranslationToClipboardAsync, allowsMultipleExecutions: false);
            ShareTranslationCommand = new AsyncCommand(ShareTranslationAsync, allowsMultipleExecutions: false);
            PasteTextFromClipboardCommand = new AsyncCommand(PasteTextFromClipboardAsync, allowsMultipleExecutions: false);
            DeleteTextFromCommand = new AsyncCommand(DeleteTextAsync, allowsMultipleExecutions: false);
            LoadTextFromFileCommand = new AsyncCommand(
                LoadTextFromFileAsync,
                () => textFileLoaderService != null,
                allowsMultipleExecutions: false);
            SaveTextToFileCommand = new AsyncCommand(
                SaveTextToFileAsync,
                () => textFileSaverService != null && !string.IsNullOrEmpty(Translation),
                allowsMultipleExecutions: false);
            // The bool command parameter becomes onlyLettersUsedInLearning, which limits the
            // generated text to what the current learning level covers.
            GenerateRandomTextCommand = new AsyncCommand<bool>(GenerateRandomTextAsync, allowsMultipleExecutions: true);
            GenerateRandomEnglishWordsCommand =
                new AsyncCommand<bool>(GenerateRandomEnglishWordsAsync, allowsMultipleExecutions: true);
            GenerateRandomCzechWordsCommand =
                new AsyncCommand<bool>(GenerateRandomCzechWordsAsync, allowsMultipleExecutions: true);
            GenerateRandomSlovakWordsCommand =
                new AsyncCommand<bool>(GenerateRandomSlovakWordsAsync, allowsMultipleExecutions: true);
            GenerateRandomGermanWordsCommand =
                new AsyncCommand<bool>(GenerateRandomGermanWordsAsync, allowsMultipleExecutions: true);
            GenerateRandomFrenchWordsCommand =
                new AsyncCommand<bool>(GenerateRandomFrenchWordsAsync, allowsMultipleExecutions: true);
            HideTextCommand = new Command(() => IsTextVisible = false);
            ShowTextCommand = new Command(() => IsTextVisible = true);
            HideTranslationCommand = new Command(() => IsTranslationVisible = false);
            ShowTranslationCommand = new Command(() => IsTranslationVisible = true);
            // The play, pause, resume and step commands do not restrict concurrent runs. Their
            // handlers guard themselves with IsPlaying, PlayingIsPaused and the in-progress flags.
            PlayWithSpeakerCommand = new AsyncCommand(PlayWithSpeakerAsync);
            PlayWithFlashlightCommand = new AsyncCommand(PlayWithFlashlightAsync);
            PlayWithVibrationsCommand = new AsyncCommand(PlayWithVibrationsAsync);
            StopPlayingCommand = new AsyncCommand(StopPlayingAsync);
            PausePlayingCommand = new AsyncCommand(PausePlayingAsync);
            ResumePlayingCommand = new AsyncCommand(ResumePlayingAsync);
            MoveToNextLetterCommand = new AsyncCommand(MoveToNextLetterAsync);
            MoveToPreviousLetterCommand = new AsyncCommand(MoveToPreviousLetterAsync);
            SwapDotsAndDashesCommand = new Command(SwapDotsAndDashes);
            ReverseMorseCodesCommand = new Command(ReverseMorseCodes);
            AskForPasswordAndEncryptCommand = new AsyncCommand(AskForPasswordAndEncryptAsync, allowsMultipleExecutions: false);
            AskForPasswordAndDecryptCommand = new AsyncCommand(AskForPasswordAndDecryptAsync, allowsMultipleExecutions: false);
            OpenSaveMessageAsAudioFileDialogCommand = new AsyncCommand(OpenSaveMessageAsAudioFileDialogAsync, allowsMultipleExecutions: false);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs only through TranslateCommand, and so only after the codes are loaded. Morse input
        /// is converted back before translating, and Q-code meanings are added to the result only
        /// when translating from Morse. Translation is assigned after translationResult, so the
        /// formatted text and the playback mapping come from the same result.
        /// </summary>
        private void Translate()
        {
            var inputText = Text;
            if (TranslationDirection == Direction.FromMorse)
            {
                inputText = periodsToDotsConverter.ConvertBack(inputText);
            }

            translationResult = TranslationService.Translate(inputText);

            if (TranslationDirection == Direction.FromMorse && QCodesTranslationEnabled)
            {
                qCodesTranslator.AddQCodesMeaningsIntoTranslationResult(translationResult);
            }

            Translation = translationResult.TranslatedText;

            ShowWarningWhenWrongSeparatorIsUsed();
        }

        /// <summary>
        /// True only when the whole trimmed translation is the unknown-character marker, which
        /// means nothing in the input was recognised. Texts longer than 1000 characters are not
        /// checked.
        /// </summary>
        private bool IsTranslationUnknown()
        {
            if (string.IsNullOrEmpty(Translation))
            {
                return false;
            }
            var maxLengthForCheck = 1000;
            if (Translation?.Length > maxLengthForCheck)
            {
                // Might be slow, also it cannot be just bad input from user
                return false;
            }
            return Translation.Trim() == translationFromMorseService.UnknownCharacter;
        }

        /// <summary>
        /// Lets the wrong-separator toast appear once more after it was suppressed.
        /// </summary>
        public void EnableAgainShowingWarningWhenWrongSeparatorIsUsed()
        {
            wrongSeparatorWarningWasDisplayed = false;
        }

        /// <summary>
        /// Only Morse input is checked, and only while not playing. If nothing was recognised, the
        /// separator that actually appears in Text is compared with the configured letter
        /// separator: slashes with a space setting, or spaces with a slash setting, show a long
        /// toast once.
        /// </summary>
        private void ShowWarningWhenWrongSeparatorIsUsed()
        {
            if (TranslationDirection != Direction.FromMorse || !IsTextEditable)
            {
                return;
            }

            // Clearing the text re-arms the warning, so it can appear again for the next input.
            if (string.IsNullOrEmpty(Text))
            {
                EnableAgainShowingWarningWhenWrongSeparatorIsUsed();
            }

            if (IsTranslationUnknown() && !wrongSeparatorWarningWasDisplayed)
            {
                var determinedSeparator = translationFromMorseService.DetermineMorseCodeSeparator(Text);
                if (determinedSeparator == DeterminedMorseCodeSeparator.Slash &&
                    settings.LettersSeparator == " ")
                {
                    toastService?.Show(Strings.WrongSeparatorSlashInsteadOfSpaceIs, longToast: true);
                    wrongSeparatorWarningWasDisplayed = true;
                }
                else if (determinedSeparator == DeterminedMorseCodeSeparator.Space &&
                         settings.LettersSeparator == "/")
                {
                    toastService?.Show(Strings.WrongSeparatorSpaceInsteadOfSlash, longToast: true);
                    wrongSeparatorWarningWasDisplayed = true;
                }
            }
        }

        /// <summary>
        /// Flips the direction and translates the same Text again in the new direction. Execute can
        /// be called without a CanExecute check, as AutodetectAndSwitchTranslationDirection does,
        /// so any running playback is stopped afterwards.
        /// </summary>
        private void SwitchDirection()
        {
            if (TranslationDirection == Direction.FromMorse)
            {
                TranslationDirection = Direction.ToMorse;
            }
            else
            {
                TranslationDirection = Direction.FromMorse;
            }
            TryTranslateText();

            if (IsPlaying)
            {
                Logger.LogWarning("Warning - SwapTextAndTranslationCommand executing when IsPlaying is true.");
                StopPlayingCommand.Execute(null);
            }
        }

        private void SwapTextAndTranslation()
        {
            // Currently translated text is set to the Text when user wants to swap the original text with the translation.
            var newText = GetTranslationWithoutQCodesMeanings();

            // The new text is stored without autodetection or translation, because the direction
            // is flipped by hand below and the text is then translated once.
            SetText(newText, autodetectDirection: false, autoTranslate: false);

            if (TranslationDirection == Direction.FromMorse)
            {
                TranslationDirection = Direction.ToMorse;
            }
            else
            {
                TranslationDirection = Direction.FromMorse;
            }

            TryTranslateText();

            if (IsPlaying)
            {
                Logger.LogWarning("Warning - SwapTextAndTranslationCommand executing when IsPlaying is true.");
                StopPlayingCommand.Execute(null);
            }
        }

        /// <summary>
        /// Copies the translation in the same form as sharing. A toast is shown only when
        /// ClipboardTools asks for one; any error is shown to the user and logged.
        /// </summary>
        private async Task CopyTranslationToClipboardAsync()
        {
            try
            {
                await Xamarin.Essentials.Clipboard.SetTextAsync(GetTranslationFormattedForSharing());
                if (ClipboardTools.ShouldShowToastAfterCopyingToClipboard())
                {
                    toastService?.Show(Strings.TranslationCopiedToTheClipboard, longToast: true);
                }
            }
            catch (Exception ex)
            {
                var error = $"Error when copying the translation into the clipboard: {ex.Message}";
                toastService?.Show(error, longToast: true);
                Logger.LogError(error, ex);
            }
        }

        /// <summary>
        /// An empty translation is ignored. Otherwise the platform share sheet receives the
        /// formatted translation, and errors are shown and logged.
        /// </summary>
        private async Task ShareTranslationAsync()
        {
            if (string.IsNullOrEmpty(Translation))
            {
                return;
            }

            try
            {
                await Xamarin.Essentials.Share.RequestAsync(GetTranslationFormattedForSharing());
            }
            catch (Exception ex)
            {
                var error = $"Error when sharing the text: {ex.Message}";
                toastService?.Show(error, longToast: true);
                Logger.LogError(error, ex);
            }
        }

        /// <summary>
        /// Reads the clipboard only when it reports text, and shows a toast if nothing usable is
        /// found. Replacing existing text and pasting texts longer than
        /// ShowWarningForTextsLongerThan each need their own confirmation.
        /// </summary>
        private async Task PasteTextFromClipboardAsync()
        {
            string textFromClipboard = null;

            if (Xamarin.Essentials.Clipboard.HasText)
            {
                textFromClipboard = await Xamarin.Essentials.Clipboard.GetTextAsync();
            }

            if (string.IsNullOrEmpty(textFromClipboard))
            {
                toastService?.Show(Strings.ClipboardIsEmpty, longToast: true);
                return;
            }

            var showConfirmationMessage = !string.IsNullOrEmpty(Text);
            if (showConfirmationMessage)
            {
                if (!await confirmationDialog.DisplayDialogAsync(
                    Strings.PasteTextFromClipboard,
                    Strings.AreYouSureToReplaceTextWithTextFromClipboard))
                {
                    return;
                }
            }
            if (textFromClipboard.Length > ShowWarningForTextsLongerThan)
            {
                if (!await confirmationDialog.DisplayDialogAsync(
                    Strings.PasteTextFromClipboard,
                    Strings.AreYouSureToCopyLongTextFromClipboard))
                {
                    return;
                }
            }

            // Text that the validator accepts as Morse is converted back before it is stored, in
            // the same way as Translate treats Morse input.
            if (AutodetectTranslationDirection(textFromClipboard) == Direction.FromMorse)
            {
                textFromClipboard = periodsToDotsConverter.ConvertBack(textFromClipboard);
            }

            // A new paste re-arms the wrong-separator warning. Setting Text then autodetects, if
            // the setting asks for it, and translates.
            EnableAgainShowingWarningWhenWrongSeparatorIsUsed();
            Text = textFromClipboard;
        }

        /// <summary>
        /// Nothing happens on empty text. Otherwise Text becomes null after confirmation, which
        /// also clears the translation through TryTranslateText.
        /// </summary>
        private async Task DeleteTextAsync()
        {
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            if (await confirmationDialog.DisplayDialogAsync(Strings.DeleteText, Strings.AreYouSureToDeleteText))
            {
                Text = null;
            }
        }

        /// <summary>
        /// The loader shows its own long-text warning based on the options. Only a successful
        /// result replaces Text, Morse-looking content is converted back first, and any exception
        /// message is shown as a toast.
        /// </summary>
        private async Task LoadTextFromFileAsync()
        {
            try
            {
                var options = new FileLoaderOptions()
                {
                    ShowWarningForTextsLongerThan = ShowWarningForTextsLongerThan,
                    LongTextWarningTitle = Strings.LoadTextFromFile,
                    LongTextWarningMessage = Strings.AreYouSureToLoadLongTextFromFile,
                    LongTextWarningOkButtonTitle = Strings.Yes,
                    LongTextWarningCancelButtonTitle = Strings.No
                };
                FileLoaderResult result = await textFileLoaderService.ChooseFileAndLoadAsync(
                    BinaryFileType.Txt, CancellationToken.None, options);
                if (result.IsSuccess)
                {
                    string textFromFile = result.FileContent;
                    if (AutodetectTranslationDirection(textFromFile) == Direction.FromMorse)
                    {
                        textFromFile = periodsToDotsConverter.ConvertBack(textFromFile);
                    }
                    Text = textFromFile;
                }
            }
            catch (Exception ex)
            {
                toastService?.Show(ex.Message, longToast: true);
            }
        }

        /// <summary>
        /// Saves the translation, not the original text. The command is available only when a saver
        /// exists and Translation is not empty.
        /// </summary>
        private async Task SaveTextToFileAsync()
        {
            try
            {
                await textFileSaverService.SaveAsync(Translation, CancellationToken.None);
            }
            catch (Exception ex)
            {
                toastService?.Show(ex.Message, longToast: true);
            }
        }

        /// <summary>
        /// Does nothing while playing. It uses either the full loaded code list or only the items
        /// of the current learning level, and generates 1 to 4 sentences from them. Setting Text
        /// translates once; if the direction was not ToMorse it is then forced to ToMorse and
        /// translated again, because a direction change alone does not translate.
        /// </summary>
        private async Task GenerateRandomTextAsync(bool onlyLettersUsedInLearning = false)
        {
            if (IsTextEditable)
            {
                List<MorseCodeItem> items;

                if (!onlyLettersUsedInLearning)
                {
                    await EnsureMorseCodesAreLoaded();
                    items = translationToMorseService.MorseCodesList;

                }
                else
                {
                    var versionHelper = new MorseCodeVersionHelper();
                    var learningService = await versionHelper.GetMorseCodeLevelsLearningServiceFromSettings(settings);
                    var currentLevelLearned = MorseCodeVersionHelper.GetCurrentLearningLevelFromSettings(learningService, settings);
                    items = currentLevelLearned.Items;
                }

                var textGenerator = new RandomTextGenerator(
                    items,
                    LanguageSelectorService.SpecialCasesHandlingForCurrentLanguage)
                {
                    SentencesMin = 1,
                    SentencesMax = 4
                };
                var randomText = textGenerator.GetRandomText();
                Text = randomText;
                if (TranslationDirection != Direction.ToMorse)
                {
                    TranslationDirection = Direction.ToMorse;
                    TryTranslateText();
                }
            }
        }

        /// <summary>
        /// Each language command differs only by the word list file passed to
        /// GenerateRandomWordsAsync.
        /// </summary>
        private Task GenerateRandomEnglishWordsAsync(bool onlyLettersUsedInLearning)
        {
            return GenerateRandomWordsAsync("EnglishWords.txt", onlyLettersUsedInLearning);
        }
        private Task GenerateRandomCzechWordsAsync(bool onlyLettersUsedInLearning)
        {
            return GenerateRandomWordsAsync("CzechWords.txt", onlyLettersUsedInLearning);
        }
        private Task GenerateRandomSlovakWordsAsync(bool onlyLettersUsedInLearning)
        {
            return GenerateRandomWordsAsync("SlovakWords.txt", onlyLettersUsedInLearning);
        }
        private Task GenerateRandomGermanWordsAsync(bool onlyLettersUsedInLearning)
        {
            return GenerateRandomWordsAsync("GermanWords.txt", onlyLettersUsedInLearning);
        }
        private Task GenerateRandomFrenchWordsAsync(bool onlyLettersUsedInLearning)
        {
            return GenerateRandomWordsAsync("FrenchWords.txt", onlyLettersUsedInLearning);
        }

        /// <summary>
        /// Builds a generator from the named word list and takes 10 words. When
        /// onlyLettersUsedInLearning is false, the level passed to the generator stays null. As
        /// with random text, the direction is then forced to ToMorse and the text translated again.
        /// </summary>
        private async Task GenerateRandomWordsAsync(string wordListFileName, bool onlyLettersUsedInLearning = false)
        {
            if (IsTextEditable)
            {
                LearningLevel currentLevelLearned = null;
                if (onlyLettersUsedInLearning)
                {
                    var versionHelper = new MorseCodeVersionHelper();
                    var learningService = await versionHelper.GetMorseCodeLevelsLearningServiceFromSettings(settings);
                    currentLevelLearned = MorseCodeVersionHelper.GetCurrentLearningLevelFromSettings(learningService, settings);
                }

                var wordGenerator = RandomWordsGenerator.CreateFromTextFile(
                    wordListFileName,
                    LanguageSelectorService.SpecialCasesHandlingForCurrentLanguage,
                    onlyWordsForThisLearningLevel: currentLevelLearned);

                var randomText = wordGenerator.GetWords(10);

                Text = randomText;
                if (TranslationDirection != Direction.ToMorse)
                {
                    TranslationDirection = Direction.ToMorse;
                    TryTranslateText();
                }
            }
        }

        /// <summary>
        /// Writes one line for each learning level from 1 to 26 with its word count and the first
        /// 30 words. It waits for the learning service synchronously through Result.
        /// </summary>
        private void GenerateTestRandomWords(string wordListFileName)
        {
            if (IsTextEditable)
            {
                var versionHelper = new MorseCodeVersionHelper();
                var learningService = versionHelper.GetMorseCodeLevelsLearningServiceFromSettings(settings).Result;
                var stringBuilder = new StringBuilder();
                for (int i = 1; i < 27; i++)
                {
                    StandardLearningLevel level = learningService.CreateStandardLevel(i);

                    var wordGenerator = RandomWordsGenerator.CreateFromTextFile(
                        wordListFileName,
                        LanguageSelectorService.SpecialCasesHandlingForCurrentLanguage,
                        onlyWordsForThisLearningLevel: level);

                    var wordsPreview = string.Join(" ", wordGenerator.Words.Take(30));
                    stringBuilder.AppendLine($"Level {i} (words {wordGenerator.Words.Count}): {wordsPreview}");
                }

                Text = stringBuilder.ToString();
                if (TranslationDirection != Direction.ToMorse)
                {
                    TranslationDirection = Direction.ToMorse;
                    TryTranslateText();
                }
            }
        }

        /// <summary>
        /// Copies the letter and word separators from settings into both services. The need to
        /// re-translate is judged only against the to-Morse service's previous values, and
        /// re-translation happens only when there is text and nothing is playing; the warning is
        /// re-armed first.
        /// </summary>
        public void UpdateSeparatorsSettings()
        {
            var separatorRequiredUpdatingTranslation =
                translationToMorseService.CharacterSeparator != settings.LettersSeparator ||
                translationToMorseService.WordsSeparator != settings.WordsSeparator;

            translationToMorseService.CharacterSeparator = settings.LettersSeparator;
            translationToMorseService.WordsSeparator = settings.WordsSeparator;
            translationFromMorseService.CharacterSeparator = settings.LettersSeparator;
            translationFromMorseService.WordsSeparator = settings.WordsSeparator;

            if (separatorRequiredUpdatingTranslation && IsTextEditable && !string.IsNullOrEmpty(Text))
            {
                EnableAgainShowingWarningWhenWrongSeparatorIsUsed();
                TryTranslateText();
            }
        }

        /// <summary>
        /// Reloads the Morse list when the configured file name differs from the loaded one, and
        /// reloads Q-codes only when they are enabled and their file differs. While loading,
        /// CodesAreLoaded is false and IsBusy is true, so TranslateCommand is disabled. Both
        /// services share one list and get the direction-specific transformations.
        /// </summary>
        public async Task EnsureMorseCodesAreLoaded()
        {
            var shouldBeReloaded = MorseCodeVersion?.FileName != loadedMorseCodeVersion?.FileName;
            var qCodesShouldBeReloaded = QCodesTranslationEnabled && QCodesVersion?.FileName != loadedQCodesVersion?.FileName;
            if (!shouldBeReloaded && !qCodesShouldBeReloaded)
            {
                return;
            }

            CodesAreLoaded = false;
            IsBusy = true;

            if (shouldBeReloaded)
            {
                var loader = new MorseCodesListService();
                var morseCodesList = await loader.GetAllCodesAsync(MorseCodeVersion);
                translationFromMorseService.MorseCodesList = morseCodesList;
                translationFromMorseService.TransformationBeforeTranslation = MorseCodeVersion.BeforeTranslationFromMorse;
                translationFromMorseService.TransformationAfterTranslation = MorseCodeVersion.AfterTranslationFromMorse;
                translationToMorseService.MorseCodesList = morseCodesList;
                translationToMorseService.TransformationBeforeTranslation = MorseCodeVersion.BeforeTranslationToMorse;
                translationToMorseService.TransformationAfterTranslation = MorseCodeVersion.AfterTranslationToMorse;
                translationToMorseService.RemoveDiacriticsOption = MorseCodeVersion.RemoveDiacriticsOption;
                loadedMorseCodeVersion = MorseCodeVersion;
            }

            // Special-case handling for the current language is refreshed on every reload, even
            // when only the Q-codes changed.
            translationFromMorseService.SpecialCasesHandling = LanguageSelectorService.SpecialCasesHandlingForCurrentLanguage;

            if (qCodesShouldBeReloaded)
            {
                var loader = new QCodesListService();
                var qCodesList = await loader.GetAllCodesAsync(QCodesVersion);
                qCodesTranslator.QCodesList = qCodesList;
                loadedQCodesVersion = QCodesVersion;
            }

            IsBusy = false;
            CodesAreLoaded = true;

            // Once loading ends, any existing text is translated with the new lists unless
            // playback is running.
            if (IsTextEditable && !string.IsNullOrEmpty(Text))
            {
                TryTranslateText();
            }
        }

        /// <summary>
        /// Method that should be passed as a dellegate for method responsible for getting if the looping is enabled.
        /// The property AutoRepeat is here for binding, but the method has to be passed as method.
        /// </summary>
        private bool GetIsLoopingEnabled()
        {
            return AutoRepeat;
        }

        /// <summary>
        /// Plays the Morse side from PlayingPosition, so a paused or stepped position is kept.
        /// Playing state is set and the caches are cleared before the player starts, so the
        /// highlight appears at once. The looping delegate is passed instead of a value, which lets
        /// AutoRepeat changes reach the player while it plays.
        /// </summary>
        public async Task PlayAsync(PlayerOutputType outputType)
        {
            LastPlayerOutput = outputType;

            string textInMorse = GetTextInMorse();
            // Empty Morse text returns early, before any CancellationTokenSource is created or any
            // state changes.
            if (string.IsNullOrEmpty(textInMorse))
            {
                return;
            }

            IMorseSpeed morseSpeed = settings.Speed;
            MorsePlayer player;
            switch (outputType)
            {
                case PlayerOutputType.Speaker:
                    player = MorsePlayer.CreateWithSpeakerOutput(
                        morseSpeed,
                        settings.ToneFrequency,
                        settings.Volume,
                        settings.NoiseAmount,
                        settings.SamplesPerSecond);
                    break;
                case PlayerOutputType.Flashlight:
                    player = MorsePlayer.CreateWithFlashlightOutput(morseSpeed, settings.UseLegacyFlashlightOnAndroid);
                    break;
                case PlayerOutputType.Vibrations:
                    player = MorsePlayer.CreateWithVibrationsOutput(morseSpeed);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(outputType));
            }

            morsePlayerCts = new CancellationTokenSource();

            IsPlaying = true;
            PlayingIsPaused = false;
            ClearFormattedOriginalTextCache();
            ClearFormattedTranslatedTextCache();
            ReportPlayingProgress(PlayingPosition);

            player.CharacterSeparator = settings.LettersSeparator;
            player.WordsSeparator = settings.WordsSeparator;

            // A Progress<int> created here posts each report to the context that was current on
            // creation, so ReportPlayingProgress updates bound properties from there.
            var progress = new Progress<int>(ReportPlayingProgress);
            PlayingResult playingResult = await player.PlayAsync(
                textInMorse, PlayingPosition, morsePlayerCts.Token, progress, GetIsLoopingEnabled);

            // Only a completed run rewinds to the start. A completed or failed run ends playing
            // and drops the highlight. Any other result leaves IsPlaying and PlayingPosition as
            // they were; StopPlayingAsync and ChangePlayerPosition, which cancel and await this
            // task, set them afterwards.
            if (playingResult == PlayingResult.Completed)
            {
                PlayingPosition = 0;
            }

            if (playingResult == PlayingResult.Completed || playingResult == PlayingResult.Failed)
            {
                IsPlaying = false;
                PlayingIsPaused = false;
                FormattedOriginalText = GetFormattedOriginalText(Text);
                FormattedTranslation = GetFormattedTranslation(translation);
            }

            if (playingResult == PlayingResult.Failed)
            {
                var error = string.Format(Strings.ErrorOccurredWhenPlaying, player.ErrorMessage);
                toastService?.Show(error, longToast: true);
            }

            // The token source is released and both caches cleared, so the next formatting call
            // rebuilds even for the same position.
            morsePlayerCts = null;
            ClearFormattedOriginalTextCache();
            ClearFormattedTranslatedTextCache();
        }

        /// <summary>
        /// Ignored unless playing. The counter is 1-based: with 20 Morse characters, position 4
        /// shows "5 / 20", and position 20 or more shows an empty string. The position on the Morse
        /// side is mapped through translationResult to the plain side, and both formatted texts are
        /// rebuilt from their caches.
        /// </summary>
        public void ReportPlayingProgress(int morsePosition)
        {
            if (!IsPlaying)
            {
                return;
            }

            PlayingPosition = morsePosition;
            var lengthOfTextInMorse = GetLengthOfTextInMorse();
            var morseLettersPlayed = morsePosition + 1;
            if (morseLettersPlayed <= lengthOfTextInMorse)
            {
                PlayingProgress = $"{morseLettersPlayed} / {lengthOfTextInMorse}";
            }
            else
            {
                PlayingProgress = string.Empty;
            }

            var debugText = "";
            int originalTextLength = Text?.Length ?? 0;
            int translationLength = Translation?.Length ?? 0;

            // Without a result there is no mapping, so only the counter text has been updated at
            // this point.
            if (translationResult == null)
            {
                Logger.LogErrorJustOnce(
                    "translationResultIsNull",
                    $"ReportPlayingProgress: translationResult is null. Direction: {TranslationDirection}");
                return;
            }
            // When translating to Morse, the Morse position lies in Translation and is mapped back
            // to an index in Text. In the other direction it lies in Text and is mapped to an
            // index in Translation.
            if (TranslationDirection == Direction.ToMorse)
            {
                var plainTextPosition = translationResult.GetIndexInOriginalText(morsePosition);
                debugText += $"morsePosition: {morsePosition}, plainTextPosition: {plainTextPosition}";
                if (plainTextPosition >= originalTextLength)
                {
                    debugText += $"!! plainTextPosition >= Text.Length ({originalTextLength})";
                }
                if (morsePosition >= translationLength)
                {
                    debugText += $"!! morsePosition >= Translation.Length ({translationLength})";
                }

                FormattedOriginalText = GetFormattedOriginalText(Text, plainTextPosition, FormattedOriginalText);
                FormattedTranslation = GetFormattedTranslation(Translation, morsePosition, FormattedTranslation);
            }
            else
            {
                var plainTextPosition = translationResult.GetIndexInTranslatedText(morsePosition);
                debugText += $"morsePosition: {morsePosition}, plainTextPosition: {plainTextPosition}";
                if (morsePosition >= originalTextLength)
                {
                    debugText += $"!!  morsePosition >= Text.Length ({originalTextLength})";
                }
                if (plainTextPosition >= translationLength)
                {
                    debugText += $"!!  plainTextPosition >= Translation.Length ({translationLength})";
                }

                FormattedOriginalText = GetFormattedOriginalText(Text, morsePosition, FormattedOriginalText);
                FormattedTranslation = GetFormattedTranslation(Translation, plainTextPosition, FormattedTranslation);
            }
        }

        /// <summary>
        /// The Morse side is Text when translating from Morse and Translation otherwise. Playback,
        /// parsers and the audio dialog all rely on this choice.
        /// </summary>
        private string GetTextInMorse()
        {
            if (TranslationDirection == Direction.FromMorse)
            {
                return Text;
            }
            return Translation;
        }

        private int GetLengthOfTextInMorse()
        {
            if (TranslationDirection == Direction.FromMorse)
            {
                return Text?.Length ?? 0;
            }
            return Translation?.Length ?? 0;
        }

        /// <summary>
        /// Last valid index on the Morse side, or 0 for empty text. For example, a length of 20
        /// gives 19.
        /// </summary>
        private int HighestCorrectPlayingPosition()
        {
            var lengthOfTextInMorse = GetLengthOfTextInMorse();
            if (lengthOfTextInMorse > 0)
            {
                return lengthOfTextInMorse - 1;
            }
            return 0;
        }

        /// <summary>
        /// A second play request while playing is ignored. The task is stored before it is awaited,
        /// so stop and pause can find and await it.
        /// </summary>
        private async Task PlayWithSpeakerAsync()
        {
            if (IsPlaying)
            {
                return;
            }

            playTask = PlayAsync(PlayerOutputType.Speaker);
            await playTask.ConfigureAwait(false);
        }

        private async Task PlayWithFlashlightAsync()
        {
            if (IsPlaying)
            {
                return;
            }

            playTask = PlayAsync(PlayerOutputType.Flashlight);
            await playTask.ConfigureAwait(false);
        }

        private async Task PlayWithVibrationsAsync()
        {
            if (IsPlaying)
            {
                return;
            }

            playTask = PlayAsync(PlayerOutputType.Vibrations);
            await playTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Cancels and waits for the player, then resets the state. IsPlaying is already false when
        /// the texts are formatted again, so a late progress report cannot bring back the
        /// highlight.
        /// </summary>
        private async Task StopPlayingAsync()
        {
            if (morsePlayerCts != null)
            {
                morsePlayerCts.Cancel();
            }
            if (playTask != null && !playTask.IsCompleted && !playTask.IsCanceled && !playTask.IsFaulted)
            {
                await playTask;
            }

            IsPlaying = false;
            PlayingIsPaused = false;
            PlayingPosition = 0;
            FormattedTranslation = GetFormattedTranslation(translation);
            FormattedOriginalText = GetFormattedOriginalText(text);
        }

        /// <summary>
        /// Blocks a second pause while the first is still waiting for the player to return.
        /// </summary>
        private bool pausingInProgress = false;

        /// <summary>
        /// Stops without restarting and moves the position back to the start of the current letter,
        /// so resuming replays the whole letter. An invalid position is logged and resets to 0.
        /// PlayingIsPaused is set only after the move, while IsPlaying stays true, which enables
        /// resuming.
        /// </summary>
        private async Task PausePlayingAsync()
        {
            try
            {
                if (PlayingIsPaused || pausingInProgress)
                {
                    return;
                }
                pausingInProgress = true;

                // Pause to the letter beginning
                await ChangePlayerPosition((int currentPosition) =>
                {
                    string textInMorse = GetTextInMorse();
                    var parser = new MorseParser(textInMorse);
                    if (parser.IsPositionValid(currentPosition))
                    {
                        parser.LettersSeparator = settings.LettersSeparator;
                        parser.WordsSeparator = settings.WordsSeparator;
                        // The delegate receives PlayingPosition from ChangePlayerPosition, so
                        // moving to PlayingPosition here is the same as moving to currentPosition.
                        parser.MoveTo(PlayingPosition);
                        parser.MoveToCurrentLetterBeginning();

                        return parser.Position;
                    }
                    else
                    {
                        Logger.LogError(
                            $"Playing was paused but it could not move to the current letter beginning. " +
                            $"Index is not valid. Index: {currentPosition}, Length: {textInMorse?.Length}");
                        return 0;
                    }
                }, continuePlaying: false);

                pausingInProgress = false;

                PlayingIsPaused = true;
            }
            catch (Exception ex)
            {
                Logger.LogError("Exception caught in TranslationViewModel.PausePlayingAsync", ex);
            }
        }

        /// <summary>
        /// Only acts when paused. It restarts playback with the last output from the stored
        /// PlayingPosition.
        /// </summary>
        private async Task ResumePlayingAsync()
        {
            if (!PlayingIsPaused)
            {
                return;
            }

            PlayingIsPaused = false;
            playTask = PlayAsync(LastPlayerOutput);
            await playTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Moves one letter forward without restarting, then pauses, which also snaps the position
        /// to that letter's beginning and marks playback as paused.
        /// </summary>
        private async Task MoveToNextLetterAsync()
        {
            await ChangePlayerPosition((int currentPosition) =>
            {
                var parser = new MorseParser(GetTextInMorse())
                {
                    LettersSeparator = settings.LettersSeparator,
                    WordsSeparator = settings.WordsSeparator
                };
                parser.MoveTo(currentPosition);
                parser.MoveToNextLetter();
                return parser.Position;
            }, continuePlaying: false);

            await PausePlayingAsync();
        }

        /// <summary>
        /// Mirrors the next-letter step, but the parser moves one letter back.
        /// </summary>
        private async Task MoveToPreviousLetterAsync()
        {
            await ChangePlayerPosition((int currentPosition) =>
            {
                var parser = new MorseParser(GetTextInMorse())
                {
                    LettersSeparator = settings.LettersSeparator,
                    WordsSeparator = settings.WordsSeparator
                };
                parser.MoveTo(currentPosition);
                parser.MoveToPreviousLetter();
                return parser.Position;
            }, continuePlaying: false);

            await PausePlayingAsync();
        }

        /// <summary>
        /// Both transformations change only the Morse side; see
        /// ApplyTextTransformationToMorseCodes.
        /// </summary>
        private void SwapDotsAndDashes()
        {
            ApplyTextTransformationToMorseCodes(DotsAndDashesSwitcher.Apply);
        }

        private void ReverseMorseCodes()
        {
            ApplyTextTransformationToMorseCodes(CodesReverser.Apply);
        }

        /// <summary>
        /// Shared by encryption and decryption, so only one password popup is open at a time.
        /// </summary>
        private bool isEnteringPassword = false;

        /// <summary>
        /// Encrypts the plain side, which is Text when translating to Morse and Translation
        /// otherwise. After the popup closes, an empty password cancels. The cipher is built from
        /// the loaded Morse code list, and the result is stored as Text, which autodetects and
        /// translates again.
        /// </summary>
        private async Task AskForPasswordAndEncryptAsync()
        {
            var originalText = TranslationDirection == Direction.ToMorse ? Text : Translation;
            if (string.IsNullOrEmpty(originalText))
            {
                return;
            }

            if (isEnteringPassword)
            {
                return;
            }
            isEnteringPassword = true;

            var enterPasswordPage = new EncryptMessagePage();
            await PlatformHelper.ShowPopupAsync<object>(enterPasswordPage);
            isEnteringPassword = false;

            var password = enterPasswordPage.ConfirmedPassword;
            if (string.IsNullOrEmpty(password))
            {
                return;
            }

            await EnsureMorseCodesAreLoaded();
            var vigenereCipher = new VigenereCipher(translationToMorseService.MorseCodesList);
            var encryptedText = vigenereCipher.Encrypt(originalText, password);
            Text = encryptedText;
        }

        /// <summary>
        /// Codes are loaded and the cipher built before the popup opens, because the page receives
        /// a previewer that already needs the cipher. An empty password cancels; otherwise the
        /// decrypted text replaces Text.
        /// </summary>
        private async Task AskForPasswordAndDecryptAsync()
        {
            var encryptedText = TranslationDirection == Direction.ToMorse ? Text : Translation;
            if (string.IsNullOrEmpty(encryptedText))
            {
                return;
            }

            if (isEnteringPassword)
            {
                return;
            }

            await EnsureMorseCodesAreLoaded();
            var vigenereCipher = new VigenereCipher(translationToMorseService.MorseCodesList);
            var preview = DecryptMessagePreviewer.CreatePreviewer(encryptedText, vigenereCipher);

            isEnteringPassword = true;

            var enterPasswordPage = new DecryptMessagePage(preview);
            await PlatformHelper.ShowPopupAsync<object>(enterPasswordPage);
            isEnteringPassword = false;

            var password = enterPasswordPage.ConfirmedPassword;
            if (string.IsNullOrEmpty(password))
            {
                return;
            }

            var decryptedText = vigenereCipher.Decrypt(encryptedText, password);
            Text = decryptedText;
        }

        /// <summary>
        /// The Morse side is saved as audio, and the plain side, cut to its first 30 characters,
        /// serves as the name. For example, a 45-character text gives a 30-character name. The
        /// dialog is pushed as a modal page through Shell.
        /// </summary>
        public async Task OpenSaveMessageAsAudioFileDialogAsync()
        {
            var messageToSave = TranslationDirection == Direction.FromMorse ? Text : Translation;
            if (string.IsNullOrEmpty(messageToSave))
            {
                return;
            }

            var name = TranslationDirection == Direction.ToMorse ? Text : Translation;
            const int namePreviewMaxLength = 30;
            if (!string.IsNullOrEmpty(name) && name.Length > namePreviewMaxLength)
            {
                name = name.Substring(0, namePreviewMaxLength);
            }

            var dialog = new GenerateAudioFile(new GenerateAudioFileViewModel(
                textInMorse: messageToSave,
                name: name,
                settings,
                textFileSaverService,
                toastService));
            await Shell.Current.Navigation.PushModalAsync(dialog);
        }

        /// <summary>
        /// Gives the translation as it would be without Q-code meanings. When those meanings could
        /// have been added, Text is translated again without the Q-code step, because Translate
        /// alone adds them.
        /// </summary>
        private string GetTranslationWithoutQCodesMeanings()
        {
            // The original text doesn't contain qcodes
            if (TranslationDirection == Direction.ToMorse)
            {
                return Translation;
            }

            if (!QCodesTranslationEnabled || !CodesAreLoaded)
            {
                return Translation;
            }

            // Translation wasn't done yet if the original text is empty probably
            if (string.IsNullOrEmpty(Text))
            {
                return Text;
            }

            var inputText = Text;
            if (TranslationDirection == Direction.FromMorse)
            {
                inputText = periodsToDotsConverter.ConvertBack(inputText);
            }
            var resultWithoutQCodes = TranslationService.Translate(inputText);
            return resultWithoutQCodes.TranslatedText;
        }

        /// <summary>
        /// Ignored while playing. Morse input changes through the Text setter and is therefore
        /// translated again; a Morse translation is changed directly, which leaves Text and
        /// translationResult as they were.
        /// </summary>
        private void ApplyTextTransformationToMorseCodes(Func<string, string> morseCodesTransformation)
        {
            if (!IsTextEditable)
            {
                return;
            }

            if (TranslationDirection == Direction.FromMorse)
            {
                Text = morseCodesTransformation(Text);
            }
            else
            {
                Translation = morseCodesTransformation(Translation);
            }
        }

        /// <summary>
        /// Set while a running play task is being awaited. Other position changes during that time
        /// return at once, and the restart check of the same call sees the flag too, so playback
        /// restarts only when no running task had to be awaited.
        /// </summary>
        private bool isAlreadyWaitingForResumingPlaying = false;

        /// <summary>
        /// Cancels and awaits any running playback, then applies the update delegate to the current
        /// position if it is within range. Otherwise the position is clamped and logged once; for
        /// example, position 25 with a length of 20 becomes 19. Progress is reported again so the
        /// highlight follows, and playback restarts only when asked and not paused.
        /// </summary>
        private async Task ChangePlayerPosition(UpdatePlayerPositionDelegate updatePositionFunction, bool continuePlaying = true)
        {
            if (isAlreadyWaitingForResumingPlaying)
            {
                return;
            }

            if (morsePlayerCts != null)
            {
                morsePlayerCts.Cancel();
            }
            if (playTask != null && !playTask.IsCompleted && !playTask.IsCanceled && !playTask.IsFaulted)
            {
                isAlreadyWaitingForResumingPlaying = true;

                await playTask;
            }


            var originalPosition = PlayingPosition;
            var correctMaximum = HighestCorrectPlayingPosition();
            if (originalPosition <= correctMaximum)
            {
                PlayingPosition = updatePositionFunction(originalPosition);
            }
            else
            {
                PlayingPosition = correctMaximum;
                Logger.LogErrorJustOnce(
                    IncorretPositionInChangePlayerPositionErrorGroup,
                    $"TranslationViewModel.ChangePlayerPosition: the PlayingPosition " +
                    $"({originalPosition}) is higher than {correctMaximum}.");
            }

            ReportPlayingProgress(PlayingPosition);

            if (continuePlaying && !PlayingIsPaused && !isAlreadyWaitingForResumingPlaying)
            {
                playTask = PlayAsync(LastPlayerOutput);
                await playTask;
            }

            isAlreadyWaitingForResumingPlaying = false;
        }

        private const string IncorretPositionInChangePlayerPositionErrorGroup = "IncorretPositionInChangePlayerPosition";

        /// <summary>
        /// The null check covers calls made before the constructor creates the commands. CanExecute
        /// is false until the codes are loaded, so such requests are skipped without error.
        /// </summary>
        private void TryTranslateText()
        {
            if (TranslateCommand != null && TranslateCommand.CanExecute(null))
            {
                TranslateCommand.Execute(null);
            }
        }

        /// <summary>
        /// A null argument falls back to the current Text, and an empty text gives null, meaning no
        /// decision. Text that the Morse validator accepts is treated as Morse; anything else is
        /// treated as plain text.
        /// </summary>
        public Direction? AutodetectTranslationDirection(string text = null)
        {
            if (text == null)
            {
                text = Text;
            }
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            if (morseValidator.Validate(text))
            {
                return Direction.FromMorse;
            }
            return Direction.ToMorse;
        }

        /// <summary>
        /// Switches through SwitchDirectionCommand, which also translates again and stops playback,
        /// and does so only when the detected direction differs.
        /// </summary>
        public void AutodetectAndSwitchTranslationDirection(string text = null)
        {
            var newDirection = AutodetectTranslationDirection(text);
            if (newDirection == null)
            {
                return;
            }

            if (TranslationDirection != newDirection)
            {
                SwitchDirectionCommand?.Execute(null);
            }
        }

        /// <summary>
        /// The screen stays on only while playing and not paused.
        /// </summary>
        public void UpdateKeepScreenOnWhilePlaying()
        {
            SetKeepScreenOnWhilePlaying(IsPlaying && !PlayingIsPaused);
        }

        /// <summary>
        /// Has an effect only on Android; on other platforms the call returns without changing
        /// anything.
        /// </summary>
        public void SetKeepScreenOnWhilePlaying(bool keepScreenOn)
        {
            if (!PlatformIsAndroid)
            {
                return;
            }

            Xamarin.Essentials.DeviceDisplay.KeepScreenOn = keepScreenOn;
        }

        #endregion

        /// <summary>
        /// ToMorse is the first member and so the default value of the translationDirection field.
        /// </summary>
        public enum Direction
        {
            ToMorse,
            FromMorse
        }

        public enum PlayerOutputType
        {
            Speaker,
            Flashlight,
            Vibrations
        }

        /// <summary>
        /// Takes the current playing position and returns the new one that ChangePlayerPosition
        /// stores.
        /// </summary>
        private delegate int UpdatePlayerPositionDelegate(int currentPosition);
    }
}
