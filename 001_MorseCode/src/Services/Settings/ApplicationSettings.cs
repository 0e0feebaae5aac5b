/*
 * Gives typed access to user settings stored as key-value pairs in an ISettingsRepository. Each
 * property reads its key together with a default on every get, so nothing is cached and a missing
 * key yields the default. Enums are stored as ints and checked with Enum.IsDefined, falling back
 * to the default for unknown numbers. Speed spans several keys and is rebuilt on each read as
 * either a standard or a custom speed. The extra-delay values live in static fields instead of the
 * repository, so all instances share them and they are lost when the process ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MorseCode.Services.Learning;
using MorseCode.Services.Players.SendingSpeed;
using MorseCode.ViewModels;
using Xamarin.CommunityToolkit.Helpers;

namespace MorseCode.Services.Settings
{
    /// <summary>
    /// Holds no state besides the repository, so it can be created freely, as
    /// MorsePlayerUsingSingleSoundFile does on every play.
    /// </summary>
    public class ApplicationSettings : IApplicationSettings
    {
        private readonly ISettingsRepository settingsRepository;

        public ApplicationSettings(ISettingsRepository settingsRepository)
        {
            this.settingsRepository = settingsRepository;
        }

        /// <summary>
        /// Always true; no stored key backs it.
        /// </summary>
        public bool GradientsEnabled => true;

        /// <summary>
        /// Null when nothing has been stored, for example after ClearAll.
        /// </summary>
        public string AppVersionFromPreviousRun
        {
            get => settingsRepository.Get("appVersionFromPreviousRun", (string)null);
            set => settingsRepository.Set("appVersionFromPreviousRun", value);
        }

        public CurrentApplicationSection CurrentApplicationSection
        {
            get
            {
                // Stored as the enum's int value; any number that is not defined in the enum reads
                // back as Translate.
                var value = settingsRepository.Get("currentApplicationSection", (int)CurrentApplicationSection.Translate);
                if (Enum.IsDefined(typeof(CurrentApplicationSection), value))
                {
                    return (CurrentApplicationSection)value;
                }

                return CurrentApplicationSection.Translate;
            }
            set => settingsRepository.Set("currentApplicationSection", (int)value);
        }

        public string LanguageCode
        {
            get => settingsRepository.Get("language", (string)null);
            set => settingsRepository.Set("language", value);
        }

        public bool AutodetectTranslationDirection
        {
            get => settingsRepository.Get("autodetectTranslationDirection", true); // Enabled by default
            set => settingsRepository.Set("autodetectTranslationDirection", value);
        }

        public bool TranslateQCodes
        {
            get => settingsRepository.Get("translateQCodes", true); // Enabled by default
            set => settingsRepository.Set("translateQCodes", value);
        }

        public bool ShareTranslationUsingSimpleDotsAndDashes
        {
            get => settingsRepository.Get("shareTranslationUsingSimpleDotsAndDashes", false); // Disabled by default
            set => settingsRepository.Set("shareTranslationUsingSimpleDotsAndDashes", value);
        }

        public string MorseCodeVersionJsonFileName
        {
            get => settingsRepository.Get("morseCodeVersionJsonFileName", (string)null);
            set => settingsRepository.Set("morseCodeVersionJsonFileName", value);
        }

        public string LettersSeparator
        {
            // These defaults match MorsePlayer's separator defaults, "/" for letters and "//" for
            // words.
            get => settingsRepository.Get("lettersSeparator", "/");
            set => settingsRepository.Set("lettersSeparator", value);
        }

        public string WordsSeparator
        {
            get => settingsRepository.Get("wordsSeparator", "//");
            set => settingsRepository.Set("wordsSeparator", value);
        }

        /// <summary>
        /// Each get builds a new speed object from the stored keys. The custom flag chooses between
        /// a standard speed based on words per minute and a custom speed assembled from five
        /// separate durations.
        /// </summary>
        public IMorseSpeed Speed
        {
            get
            {
                // With no stored flag the standard branch is taken, at 15 words per minute unless
                // another value was saved.
                if (!settingsRepository.Get("speed.customSpeed.enabled", false))
                {
                    var wordsPerMinute = settingsRepository.Get("speedInWordsPerMinute", 15d);

                    double? farnsworthWordsPerMinute = null;
                    // The enabled flag defaults to whether a default Farnsworth speed exists.
                    // Because that default is null, Farnsworth timing stays off unless the flag
                    // was saved as true, and if it is on with no stored value, 15 is used.
                    if (settingsRepository.Get("farnsworthSpeedInWordsPerMinute.enabled", ApplicationSettingsDefaults.FarnsworthSpeedInWordsPerMinuteDefaultValue != null))
                    {
                        farnsworthWordsPerMinute = settingsRepository.Get("farnsworthSpeedInWordsPerMinute.value", 15d);
                    }

                    return new StandardMorseSpeed(wordsPerMinute, farnsworthWordsPerMinute);
                }

                // Any custom duration that was never saved falls back to the matching duration of
                // the standard default speed.
                var defaultSpeed = StandardMorseSpeed.Default;

                return new CustomMorseSpeed
                {
                    DotDurationInMiliseconds = settingsRepository.Get("speed.customSpeed.dotDurationInMiliseconds", defaultSpeed.DotDurationInMiliseconds),
                    DashDurationInMiliseconds = settingsRepository.Get("speed.customSpeed.dashDurationInMiliseconds", defaultSpeed.DashDurationInMiliseconds),
                    SymbolSeparatorMiliSeconds = settingsRepository.Get("speed.customSpeed.symbolSeparatorMiliSeconds", defaultSpeed.SymbolSeparatorMiliSeconds),
                    LettersSeparatorMiliSeconds = settingsRepository.Get("speed.customSpeed.lettersSeparatorMiliSeconds", defaultSpeed.LettersSeparatorMiliSeconds),
                    WordsSeparatorMiliSeconds = settingsRepository.Get("speed.customSpeed.wordsSeparatorMiliSeconds", defaultSpeed.WordsSeparatorMiliSeconds),
                };
            }
            set
            {
                // Saving a standard speed only switches the custom flag off, so stored custom
                // durations stay and switching back to custom restores them. In the same way, a
                // null Farnsworth speed only turns its enabled flag off and keeps the last stored
                // value.
                if (value is StandardMorseSpeed standardMorseSpeed)
                {
                    settingsRepository.Set("speed.customSpeed.enabled", false);
                    settingsRepository.Set("speedInWordsPerMinute", standardMorseSpeed.WordsPerMinute);
                    settingsRepository.Set("farnsworthSpeedInWordsPerMinute.enabled", standardMorseSpeed.FarnsworthWordsPerMinute != null);

                    if (standardMorseSpeed.FarnsworthWordsPerMinute != null)
                    {
                        settingsRepository.Set("farnsworthSpeedInWordsPerMinute.value", standardMorseSpeed.FarnsworthWordsPerMinute.Value);
                    }
                }
                else if (value is CustomMorseSpeed customMorseSpeed)
                {
                    settingsRepository.Set("speed.customSpeed.enabled", true);
                    settingsRepository.Set("speed.customSpeed.dotDurationInMiliseconds", customMorseSpeed.DotDurationInMiliseconds);
                    settingsRepository.Set("speed.customSpeed.dashDurationInMiliseconds", customMorseSpeed.DashDurationInMiliseconds);
                    settingsRepository.Set("speed.customSpeed.symbolSeparatorMiliSeconds", customMorseSpeed.SymbolSeparatorMiliSeconds);
                    settingsRepository.Set("speed.customSpeed.lettersSeparatorMiliSeconds", customMorseSpeed.LettersSeparatorMiliSeconds);
                    settingsRepository.Set("speed.customSpeed.wordsSeparatorMiliSeconds", customMorseSpeed.WordsSeparatorMiliSeconds);
                }
                else
                {
                    // Any other IMorseSpeed implementation is rejected, since the getter can only
                    // rebuild the two supported kinds.
                    throw new ApplicationException("Unsupported Morse speed type.");
                }
            }
        }

        public int ToneFrequency
        {
            get => settingsRepository.Get("toneFrequency", 880);
            set => settingsRepository.Set("toneFrequency", value);
        }

        public double Volume
        {
            // The stored default is 80, while the player factories use 100 when no volume is
            // passed.
            get => settingsRepository.Get("volume", 80d);
            set => settingsRepository.Set("volume", value);
        }

        public double NoiseAmount
        {
            // Default noise level of 0.001 when nothing is stored.
            get => settingsRepository.Get("noise", 0.001d);
            set => settingsRepository.Set("noise", value);
        }

        public int SamplesPerSecond
        {
            get => settingsRepository.Get("samplesPerSecond", 44100);
            set => settingsRepository.Set("samplesPerSecond", value);
        }

        /// <summary>
        /// Key names for learning, manual sending, the legacy players and error reporting. Renaming
        /// any of them leaves values saved under the old name unreachable, and getters fall back to
        /// their defaults.
        /// </summary>
        private string LearningLevelNumberKey = "learning.level";
        private string LearningLevelCustomCharactersKey = "learning.level.custom.characters";
        private string LearningQuestionTypeKey = "learning.questionType";
        private string OrderLearningResultsByKey = "learning.orderResultsBy";
        private string OrderCharacterResultsByKey = "learning.orderCharacterResultsBy";
        private string MorseQuestionPresentationTypeKey = "learning.morseQuestionPresentationType";
        private string MultipleChoiceQuestionsEnabledKey = "learning.multipleChoiceQuestionsEnabled";
        private string UseSingleButtonForEnteringAnswerKey = "learning.useSingleButtonForEnteringAnswer";
        private string LearningTimerModeKey = "learning.timerMode";
        private string EvaluateAnswersImmediatelyWithoutConfirmationKey = "learning.evaluateAnswersImmediatelyWithoutConfirmation";
        private string ShowNextQuestionAfterCorrectAnswerKey = "learning.showNextQuestionAfterCorrectAnswer";
        private string ShowNextQuestionAfterIncorrectAnswerKey = "learning.showNextQuestionAfterIncorrectAnswer";
        private string ManualSendingOutputKey = "manualSending.outputType";

        private string UseLegacySoundPlayerOnUwpKey = "sound.useLegacySoundPlayerOnUwp";

        private string UseLegacyFlashlightOnAndroidKey = "flashlight.useLegacyFlashlightForAndroid";

        private string RemoteErrorReportingEnabledKey = "remoteErrorReportingEnabled";

        public int LearningLevelNumber
        {
            get => settingsRepository.Get(LearningLevelNumberKey, 1);
            set => settingsRepository.Set(LearningLevelNumberKey, value);
        }

        /// <summary>
        /// Stored as one string joined with '|', so ["A","B"] is saved as "A|B" and read back as a
        /// new list. A null or empty stored string reads back as null, which means saving an empty
        /// list also reads back as null rather than as an empty list.
        /// </summary>
        public List<string> LearningLevelCustomCharacters
        {
            get
            {
                var value = settingsRepository.Get(LearningLevelCustomCharactersKey, (string)null);
                if (!string.IsNullOrEmpty(value))
                {
                    return value.Split('|').ToList();
                }

                return null;
            }
            set
            {
                string characters = null;

                if (value != null)
                {
                    characters = string.Join('|'.ToString(), value);
                }

                settingsRepository.Set(LearningLevelCustomCharactersKey, characters);
            }
        }

        public GenerateQuestionType LearningQuestionType
        {
            get
            {
                var value = settingsRepository.Get(LearningQuestionTypeKey, (int)GenerateQuestionType.Both);
                if (Enum.IsDefined(typeof(GenerateQuestionType), value))
                {
                    return (GenerateQuestionType)value;
                }

                return GenerateQuestionType.Both;
            }
            set => settingsRepository.Set(LearningQuestionTypeKey, (int)value);
        }

        public OrderLearningResultsBy OrderLearningResultsBy
        {
            get
            {
                var value = settingsRepository.Get(OrderLearningResultsByKey, (int)OrderLearningResultsBy.Character);
                if (Enum.IsDefined(typeof(OrderLearningResultsBy), value))
                {
                    return (OrderLearningResultsBy)value;
                }

                return OrderLearningResultsBy.Character;
            }
            set => settingsRepository.Set(OrderLearningResultsByKey, (int)value);
        }

        public bool OrderLearningResultsDescending
        {
            get => settingsRepository.Get("learning.orderResultsDescending", false);
            set => settingsRepository.Set("learning.orderResultsDescending", value);
        }

        public OrderCharacterResultsBy OrderCharacterResultsBy
        {
            get
            {
                // Character results are ordered by date when nothing valid is stored.
                var value = settingsRepository.Get(OrderCharacterResultsByKey, (int)OrderCharacterResultsBy.Date);
                if (Enum.IsDefined(typeof(OrderCharacterResultsBy), value))
                {
                    return (OrderCharacterResultsBy)value;
                }

                return OrderCharacterResultsBy.Date;
            }
            set => settingsRepository.Set(OrderCharacterResultsByKey, (int)value);
        }

        public bool OrderCharacterResultsDescending
        {
            get => settingsRepository.Get("learning.orderCharacterResultsDescending", false);
            set => settingsRepository.Set("learning.orderCharacterResultsDescending", value);
        }

        public MorseQuestionPresentationType MorseQuestionPresentationType
        {
            get
            {
                var value = settingsRepository.Get(MorseQuestionPresentationTypeKey, (int)MorseQuestionPresentationType.Both);
                if (Enum.IsDefined(typeof(MorseQuestionPresentationType), value))
                {
                    return (MorseQuestionPresentationType)value;
                }

                return MorseQuestionPresentationType.Both;
            }
            set => settingsRepository.Set(MorseQuestionPresentationTypeKey, (int)value);
        }

        public bool MultipleChoiceQuestionsEnabled
        {
            get => settingsRepository.Get(MultipleChoiceQuestionsEnabledKey, true);
            set => settingsRepository.Set(MultipleChoiceQuestionsEnabledKey, value);
        }

        public bool UseSingleButtonForEnteringAnswer
        {
            get => settingsRepository.Get(UseSingleButtonForEnteringAnswerKey, false);
            set => settingsRepository.Set(UseSingleButtonForEnteringAnswerKey, value);
        }

        public TimerMode LearningTimerMode
        {
            get
            {
                var value = settingsRepository.Get(LearningTimerModeKey, (int)TimerMode.Off);
                if (Enum.IsDefined(typeof(TimerMode), value))
                {
                    return (TimerMode)value;
                }

                return TimerMode.Off;
            }
            set => settingsRepository.Set(LearningTimerModeKey, (int)value);
        }

        public int TimeLimitForAnswerSeconds
        {
            // Time limit for an answer, 5 seconds when nothing is stored.
            get => settingsRepository.Get("learning.timerSeconds", 5);
            set => settingsRepository.Set("learning.timerSeconds", value);
        }

        public bool UseVibrationsForLearning
        {
            get => settingsRepository.Get("learning.useVibrations", false);
            set => settingsRepository.Set("learning.useVibrations", value);
        }

        public bool EvaluateAnswersImmediatelyWithoutConfirmation
        {
            get => settingsRepository.Get(EvaluateAnswersImmediatelyWithoutConfirmationKey, true);
            set => settingsRepository.Set(EvaluateAnswersImmediatelyWithoutConfirmationKey, value);
        }

        public bool ShowNextQuestionAfterCorrectAnswer
        {
            get => settingsRepository.Get(ShowNextQuestionAfterCorrectAnswerKey, true);
            set => settingsRepository.Set(ShowNextQuestionAfterCorrectAnswerKey, value);
        }

        public bool ShowNextQuestionAfterIncorrectAnswer
        {
            get => settingsRepository.Get(ShowNextQuestionAfterIncorrectAnswerKey, false);
            set => settingsRepository.Set(ShowNextQuestionAfterIncorrectAnswerKey, value);
        }

        public ManualSendingOutputType ManualSendingOutput
        {
            get
            {
                // The default depends on the platform: speaker on Android, vibrations elsewhere.
                // An invalid stored number also falls back to this platform default.
                var defaultValue = PlatformHelper.IsAndroid ? ManualSendingOutputType.Speaker : ManualSendingOutputType.Vibrations;
                var value = settingsRepository.Get(ManualSendingOutputKey, (int)defaultValue);
                if (Enum.IsDefined(typeof(ManualSendingOutputType), value))
                {
                    return (ManualSendingOutputType)value;
                }

                return defaultValue;
            }
            set => settingsRepository.Set(ManualSendingOutputKey, (int)value);
        }

        public bool SwitchDotAndDashButtonsPosition
        {
            get => settingsRepository.Get("switchDotAndDashButtonsPosition", false);
            set => settingsRepository.Set("switchDotAndDashButtonsPosition", value);
        }

        public bool UseLegacySoundPlayerOnUwp
        {
            get => settingsRepository.Get(UseLegacySoundPlayerOnUwpKey, false);
            set => settingsRepository.Set(UseLegacySoundPlayerOnUwpKey, value);
        }

        public bool UseLegacyFlashlightOnAndroid
        {
            get => settingsRepository.Get(UseLegacyFlashlightOnAndroidKey, false);
            set => settingsRepository.Set(UseLegacyFlashlightOnAndroidKey, value);
        }

        /// <summary>
        /// Static and not persisted: the value starts at 0 in each process, is shared by every
        /// instance, and is lost when the app restarts. MorsePlayerUsingSingleSoundFile converts it
        /// to seconds and adds it to the padding before the sound.
        /// </summary>
        private static int learningExtraDelayBeforeMs;
        public int LearningExtraDelayBeforeMs
        {
            get => learningExtraDelayBeforeMs;
            set => learningExtraDelayBeforeMs = value;
        }

        /// <summary>
        /// Follows the same static rule as the delay before; MorsePlayerUsingSingleSoundFile adds
        /// it to the padding after the sound.
        /// </summary>
        private static int learningExtraDelayAfterMs;
        public int LearningExtraDelayAfterMs
        {
            get => learningExtraDelayAfterMs;
            set => learningExtraDelayAfterMs = value;
        }

        /// <summary>
        /// The translator delays follow the same static, unpersisted rule as the learning delays.
        /// </summary>
        private static int translatorExtraDelayBeforeMs;
        public int TranslatorExtraDelayBeforeMs
        {
            get => translatorExtraDelayBeforeMs;
            set => translatorExtraDelayBeforeMs = value;
        }

        private static int translatorExtraDelayAfterMs;
        public int TranslatorExtraDelayAfterMs
        {
            get => translatorExtraDelayAfterMs;
            set => translatorExtraDelayAfterMs = value;
        }

        /// <summary>
        /// Clears every stored key, so every repository-backed getter returns its default
        /// afterwards; the static extra delays are not affected.
        /// </summary>
        public void ClearAll()
        {
            settingsRepository.ClearAll();
        }

        /// <summary>
        /// Delegates to the repository; with SettingsRepository the returned task is already
        /// complete.
        /// </summary>
        public Task ForceSaveAsync()
        { 
            return settingsRepository.ForceSaveAsync();
        }
    }

    /// <summary>
    /// Mutable static defaults read by ApplicationSettings. Setting
    /// FarnsworthSpeedInWordsPerMinuteDefaultValue to a non-null value turns Farnsworth timing on
    /// by default whenever no flag is stored.
    /// </summary>
    public static class ApplicationSettingsDefaults
    {
        public static double? FarnsworthSpeedInWordsPerMinuteDefaultValue = null;
        public static IMorseSpeed DefaultMorseSpeed = StandardMorseSpeed.Default;
    }
}
