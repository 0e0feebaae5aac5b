using System.Collections.Generic;
using System.Threading.Tasks;
using MorseCode.Services.Learning;
using MorseCode.Services.Players.SendingSpeed;
using MorseCode.ViewModels;

namespace MorseCode.Services.Settings
{
    /// <summary>
    ///     Application settings backed by <see cref="ISettingsRepository" />, wrapped in a class for easier transition to a
    ///     different storage system.
    ///     All the other project files should access settings only through this interface.
    /// </summary>
    public interface IApplicationSettings
    {
        /// <summary>
        ///     Forces saving of the settings.
        /// </summary>
        Task ForceSaveAsync();

        /// <summary>
        /// Write-only, used to record the section last opened.
        /// </summary>
        CurrentApplicationSection CurrentApplicationSection { set; }

        /// <summary>
        ///     This language code will be used and also set to CurrentThread if not empty.
        /// </summary>
        string LanguageCode { get; set; }

        /// <summary>
        /// Selects the Morse alphabet definition file.
        /// </summary>
        string MorseCodeVersionJsonFileName { get; set; }

        /// <summary>
        /// Expands Q codes during translation.
        /// </summary>
        bool TranslateQCodes { get; set; }

        /// <summary>
        /// Shares with plain dot and dash characters.
        /// </summary>
        bool ShareTranslationUsingSimpleDotsAndDashes { get; set; }

        #region Morse code specific settings

        /// <summary>
        ///     Used when sharing or putting Morse code to a clipboard.
        ///     Forward or backward slash? Space? Nothing?
        /// </summary>
        string LettersSeparator { get; set; }

        /// <summary>
        ///     Will be used in situations where text is copied to clipboard.
        /// </summary>
        string WordsSeparator { get; set; }

        /// <summary>
        /// When false, the user picks the translation direction.
        /// </summary>
        bool AutodetectTranslationDirection { get; set; }

        /// <summary>
        /// Clamp the value with ClampValuesToValidInterval before relying on it.
        /// </summary>
        IMorseSpeed Speed { get; set; }

        /// <summary>
        ///     How many Hertz is our sine wave sound being played, values from 200Hz to 1000Hz are recommended.
        /// </summary>
        int ToneFrequency { get; set; }

        /// <summary>
        ///     How loud the sound will be.
        /// </summary>
        double Volume { get; set; }

        /// <summary>
        /// Amount of noise mixed into the tone.
        /// </summary>
        double NoiseAmount { get; set; }

        /// <summary>
        ///     How many samples per second are used for the generated sound.
        /// </summary>
        int SamplesPerSecond { get; set; }

        #endregion

        #region  Learning specific

        /// <summary>
        /// Chosen level; custom characters apply to custom levels.
        /// </summary>
        int LearningLevelNumber { get; set; }

        /// <summary>
        /// Characters the user chose to practise.
        /// </summary>
        List<string> LearningLevelCustomCharacters { get; set; }

        /// <summary>
        /// Both mixes question directions.
        /// </summary>
        GenerateQuestionType LearningQuestionType { get; set; }

        /// <summary>
        ///     Sending characters to a user or displaying answers?
        /// </summary>
        MorseQuestionPresentationType MorseQuestionPresentationType { get; set; }

        /// <summary>
        ///     When the user types a text (question type is Text to Morse), we can use multiple choice buttons instead of simple
        ///     '/' and '-' or tilt buttons.
        /// </summary>
        bool MultipleChoiceQuestionsEnabled { get; set; }

        /// <summary>
        ///     When responding to 'sending' / 'tapping' questions (e.g. mode is Morse to Text),
        ///     the user doesn't have to use separate buttons for dot and dash.
        ///     Instead, he / she is allowed to use a single button and the duration of its pressing
        ///     is evaluated to be a 'dot', 'dash', etc.
        /// </summary>
        bool UseSingleButtonForEnteringAnswer { get; set; }

        /// <summary>
        ///     Count time limit for answers?
        /// </summary>
        TimerMode LearningTimerMode { get; set; }

        /// <summary>
        /// Presents questions as vibrations instead of sound.
        /// </summary>
        bool UseVibrationsForLearning { get; set; }

        /// <summary>
        ///     Answer within time limit.
        /// </summary>
        int TimeLimitForAnswerSeconds { get; set; }

        /// <summary>
        ///     Do not allow the user to redo an answer.
        /// </summary>
        bool EvaluateAnswersImmediatelyWithoutConfirmation { get; set; }

        /// <summary>
        ///     Display a next question after a correct answer (with a delay determined by ExplanationDuration).
        ///     If false, explanation will just stay displayed on the screen indefinitely.
        /// </summary>
        bool ShowNextQuestionAfterCorrectAnswer { get; set; }

        /// <summary>
        ///     Display next question after an incorrect answer (with a delay determined by ExplanationDuration).
        ///     If false, explanation will just stay displayed on the screen indefinitely.
        /// </summary>
        bool ShowNextQuestionAfterIncorrectAnswer { get; set; }

        /// <summary>
        ///     When displaying learning information, order by Morse symbol or count?
        ///     We are a learning application so date doesn't make much sense.
        /// </summary>
        OrderLearningResultsBy OrderLearningResultsBy { get; set; }

        /// <summary>
        ///     Both Ascending and Descending.
        /// </summary>
        bool OrderLearningResultsDescending { get; set; }

        /// <summary>
        ///     If we order by text characters instead of Morse symbols.
        /// </summary>
        OrderCharacterResultsBy OrderCharacterResultsBy { get; set; }

        /// <summary>
        /// Sort direction for character statistics.
        /// </summary>
        bool OrderCharacterResultsDescending { get; set; }

        #endregion

        #region Manual sending specific

        /// <summary>
        /// Device used when sending Morse manually.
        /// </summary>
        ManualSendingOutputType ManualSendingOutput { get; set; }

        /// <summary>
        /// Swaps the dot and dash buttons.
        /// </summary>
        bool SwitchDotAndDashButtonsPosition { get; set; }

        #endregion

        #region Performance

        /// <summary>
        ///     Allows starting working on old UWP devices which don't handle new speaker playback implementation.
        /// </summary>
        bool UseLegacySoundPlayerOnUwp { get; set; }

        /// <summary>
        /// Fallback for devices with flashlight issues.
        /// </summary>
        bool UseLegacyFlashlightOnAndroid { get; set; }

        /// <summary>
        /// Extra pauses in milliseconds, around playback, for devices that cut the start or end.
        /// </summary>
        int LearningExtraDelayBeforeMs { get; set; }
        int LearningExtraDelayAfterMs { get; set; }
        int TranslatorExtraDelayBeforeMs { get; set; }
        int TranslatorExtraDelayAfterMs { get; set; }

        #endregion
    }
}
