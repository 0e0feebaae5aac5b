/*
 * Backs the settings page: each bindable property mirrors one value of IApplicationSettings, is
 * filled by LoadSettings in the constructor, and writes edits back through its setter's onChanged
 * callback. Speed is the involved part: the standard WPM, Farnsworth flag and Farnsworth WPM
 * fields are combined into a StandardMorseSpeed, clamped and stored as settings.Speed, while a
 * custom speed is only displayed and can be converted with UseStandardSpeed. Noise is edited as an
 * integer level from 0 to 10 that maps through a fixed table to the stored amount and back.
 * Resetting clears persisted settings, learning weights and cached sound files, then rebuilds the
 * shell; two static helpers read a numeric value from a prompt and check it against a range.
 */
using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.Services.Learning;
using MorseCode.Services.Players;
using MorseCode.Services.Players.SendingSpeed;
using MorseCode.Services.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace MorseCode.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        public const double MinWordsPerMinute = 4;
        public const double MaxWordsPerMinute = 30;

        public const double MinFarnsworth = 1;
        public const double MaxFarnsworth = 30;

        public const double FrequencyMinimumValue = 300;
        public const double FrequencyMaximumValue = 1500;

        public const double VolumeMinimumValue = 5;
        public const double VolumeMaximumValue = 100;

        public const int NoiseLevelMinimumValue = 0;
        public const int NoiseLevelMaximumValue = 10;
        /// <summary>
        /// Also the divisor in ConvertNoisePercentsToLevel, so percents divide as a double and
        /// Math.Floor can round them.
        /// </summary>
        public const double NoiseLevelMaximumValueAsDouble = NoiseLevelMaximumValue; // Computing this double once instead of at each call to ConvertNoiseLevelToPercents

        public const double TimeLimitMinimumValue = 1.0;
        public const double TimeLimitMaximumValue = 15.0;

        readonly ISettingsRepository settingsRepository;
        readonly IApplicationSettings settings;
        readonly LanguageSelectorService languageSelector;
        readonly MorseCodeVersionsService morseCodeVersionsService;
        readonly IToast toastService;

        /// <summary>
        /// Created here rather than injected, unlike toastService.
        /// </summary>
        IConfirmationDialog confirmationDialog = new DefaultConfirmationDialog();

        public List<LanguageVersion> SupportedLanguages { get; } = LanguageVersion.SupportedLanguages;

        private LanguageVersion languageVersion;

        public LanguageVersion LanguageVersion 
        { 
            get => languageVersion; 
            set
            {
                // Compares by Code, so a different instance with the same code counts as no
                // change; the null-conditional accesses let either side be null.
                if (languageVersion?.Code != value?.Code)
                {
                    this.languageVersion = value;
                    OnPropertyChanged();

                    // Setting null is stored and announced but leaves the saved language and the
                    // active language untouched.
                    if (languageVersion != null)
                    {
                        // Skips the write and the language switch when settings already hold this
                        // code, so re-selecting the saved language triggers nothing.
                        if (settings.LanguageCode != this.languageVersion.Code)
                        {
                            settings.LanguageCode = this.languageVersion.Code;

                            languageSelector.SwitchLanguage(this.languageVersion);
                        }
                    }
                }
            }
        }

        List<MorseCodeVersion> supportedMorseCodeVersions;

        public List<MorseCodeVersion> SupportedMorseCodeVersions => supportedMorseCodeVersions;

        private MorseCodeVersion morseCodeVersion;
        public MorseCodeVersion MorseCodeVersion
        {
            get => morseCodeVersion;
            set
            {
                // Null is ignored entirely, which keeps the previous version when LoadSettings
                // finds no entry matching the saved file name.
                if (value != null)
                {
                    // Versions are matched by FileName, the same key that is persisted.
                    if (morseCodeVersion?.FileName != value?.FileName)
                    {
                        this.morseCodeVersion = value;
                        this.settings.MorseCodeVersionJsonFileName = value.FileName;
                        OnPropertyChanged();
                    }
                }
            }
        }

        private string lettersSeparator = "/";

        public string LettersSeparator
        {
            get => lettersSeparator;
            // This and the similar setters below use SetProperty and copy the new value into
            // settings in onChanged; during LoadSettings that writes each loaded value back into
            // settings.
            set =>
                SetProperty(ref lettersSeparator, value, onChanged: () =>
                {
                    settings.LettersSeparator = value;
                });
        }

        private string wordsSeparator = "//";
        public string WordsSeparator
        {
            get => wordsSeparator;
            set =>
                SetProperty(ref wordsSeparator, value, onChanged: () =>
                {
                    settings.WordsSeparator = value;
                });
        }

        private bool autodetectTranslationDirection;
        public bool AutodetectTranslationDirection
        {
            get => autodetectTranslationDirection;
            set =>
                SetProperty(ref autodetectTranslationDirection, value, onChanged: () =>
                {
                    settings.AutodetectTranslationDirection = value;
                });
        }

        TimerMode timerMode = TimerMode.Off;
        public TimerMode TimerMode
        {
            get => timerMode;
            set =>
                SetProperty(ref timerMode, value, onChanged: () =>
                {
                    settings.LearningTimerMode = value;
                    // TimerIsEnabled is computed from TimerMode, so it has to be announced
                    // whenever the mode changes.
                    OnPropertyChanged(nameof(TimerIsEnabled));
                });
        }

        public bool TimerIsEnabled => TimerMode != TimerMode.Off;

        int timeLimitForAnswerSeconds;
        public int TimeLimitForAnswerSeconds
        {
            get => timeLimitForAnswerSeconds;
            set =>
                SetProperty(ref timeLimitForAnswerSeconds, value, onChanged: () =>
                {
                    settings.TimeLimitForAnswerSeconds = value;
                });
        }

        private bool useVibrationsForLearning;
        public bool UseVibrationsForLearning
        {
            get => useVibrationsForLearning;
            set =>
                SetProperty(ref useVibrationsForLearning, value, onChanged: () =>
                {
                    settings.UseVibrationsForLearning = value;
                });
        }

        bool evaluateAnswersImmediatelyWithoutConfirmation;
        public bool EvaluateAnswersImmediatelyWithoutConfirmation
        {
            get => evaluateAnswersImmediatelyWithoutConfirmation;
            set =>
                SetProperty(ref evaluateAnswersImmediatelyWithoutConfirmation, value, onChanged: () =>
                {
                    settings.EvaluateAnswersImmediatelyWithoutConfirmation = value;
                });
        }

        private bool showNextQuestionAfterCorrectAnswer;
        public bool ShowNextQuestionAfterCorrectAnswer
        {
            get => showNextQuestionAfterCorrectAnswer;
            set =>
                SetProperty(ref showNextQuestionAfterCorrectAnswer, value, onChanged: () =>
                {
                    settings.ShowNextQuestionAfterCorrectAnswer = value;
                });
        }

        private bool showNextQuestionAfterIncorrectAnswer;
        public bool ShowNextQuestionAfterIncorrectAnswer
        {
            get => showNextQuestionAfterIncorrectAnswer;
            set =>
                SetProperty(ref showNextQuestionAfterIncorrectAnswer, value, onChanged: () =>
                {
                    settings.ShowNextQuestionAfterIncorrectAnswer = value;
                });
        }

        bool useLegacySoundPlayerOnUwp;
        public bool UseLegacySoundPlayerOnUwp
        {
            get => useLegacySoundPlayerOnUwp;
            set =>
                SetProperty(ref useLegacySoundPlayerOnUwp, value, onChanged: () =>
                {
                    settings.UseLegacySoundPlayerOnUwp = value;
                });
        }

        /// <summary>
        /// PlatformIsUWP and PlatformIsAndroid come from the base view model; these flags only
        /// decide which options are available.
        /// </summary>
        public bool CanEnableLegacySoundPlayer => PlatformIsUWP;

        public bool CanUseVibrations => PlatformIsAndroid;

        bool useLegacyFlashlightOnAndroid;
        public bool UseLegacyFlashlightOnAndroid
        {
            get => useLegacyFlashlightOnAndroid;
            set =>
                SetProperty(ref useLegacyFlashlightOnAndroid, value, onChanged: () =>
                {
                    settings.UseLegacyFlashlightOnAndroid = value;
                });
        }

        public bool CanEnableLegacyFlashlight => PlatformIsAndroid;

        bool translateQCodes;
        public bool TranslateQCodes
        {
            get => translateQCodes;
            set =>
                SetProperty(ref translateQCodes, value, onChanged: () =>
                {
                    settings.TranslateQCodes = value;
                });
        }

        bool shareTranslationUsingSimpleDotsAndDashes;
        public bool ShareTranslationUsingSimpleDotsAndDashes
        {
            get => shareTranslationUsingSimpleDotsAndDashes;
            set =>
                SetProperty(ref shareTranslationUsingSimpleDotsAndDashes, value, onChanged: () =>
                {
                    settings.ShareTranslationUsingSimpleDotsAndDashes = value;
                });
        }

        bool switchDotAndDashButtonsPosition;
        public bool SwitchDotAndDashButtonsPosition
        {
            get => switchDotAndDashButtonsPosition;
            set =>
                SetProperty(ref switchDotAndDashButtonsPosition, value, onChanged: () =>
                {
                    settings.SwitchDotAndDashButtonsPosition = value;
                });
        }

        /// <summary>
        /// A UI flag only, not persisted; it says whether the speed controls edit a
        /// StandardMorseSpeed, and GetCurrentStandardSpeedFromControls throws while it is false.
        /// </summary>
        bool speedIsStandardSpeed = true;

        public bool SpeedIsStandardSpeed
        {
            get => speedIsStandardSpeed;
            set
            {
                // No settings write here: the flag is set before the WPM fields so that their
                // onChanged callbacks can build a standard speed.
                SetProperty(ref speedIsStandardSpeed, value);
            }
        }

        int speedInWordsPerMinute;
        public int SpeedInWordsPerMinute
        {
            get => speedInWordsPerMinute;
            set =>
                SetProperty(ref speedInWordsPerMinute, value, onChanged: () =>
                {
                    // Rebuilds and stores the whole StandardMorseSpeed, because the WPM is only
                    // one part of it.
                    UpdateStandardSpeedInSettings();

                    OnPropertyChanged(nameof(UseFarnsworthSpeed));
                    OnPropertyChanged(nameof(FarnsworthSpeedIsGreaterThanNormalSpeed));
                    // The details text and the Farnsworth comparison are computed from this value,
                    // so they are refreshed with it.
                    OnPropertyChanged(nameof(SpeedInWordsPerMinuteDetails));
                });
        }

        bool useFarnsworthSpeed;
        public bool UseFarnsworthSpeed
        {
            get => useFarnsworthSpeed;
            set =>
                SetProperty(ref useFarnsworthSpeed, value, onChanged: () =>
                {
                    UpdateStandardSpeedInSettings();

                    // The Farnsworth getter switches source on this flag, so its displayed value
                    // changes even though its field does not.
                    OnPropertyChanged(nameof(FarnsworthSpeedInWordsPerMinute));
                    OnPropertyChanged(nameof(FarnsworthSpeedIsGreaterThanNormalSpeed));
                    OnPropertyChanged(nameof(FarnsworthSpeedDetails));
                });
        }



        int farnsworthSpeedInWordsPerMinute;
        public int FarnsworthSpeedInWordsPerMinute
        {
            get
            {
                // With Farnsworth off the getter mirrors the normal speed: for WPM 20 and a stored
                // Farnsworth value of 10 it returns 20, so the Farnsworth control follows the
                // normal speed until enabled.
                if (!useFarnsworthSpeed)
                    return speedInWordsPerMinute;

                return farnsworthSpeedInWordsPerMinute;
            }

            set =>
                SetProperty(ref farnsworthSpeedInWordsPerMinute, value, onChanged: () =>
                {
                    UpdateStandardSpeedInSettings();

                    OnPropertyChanged(nameof(FarnsworthSpeedIsGreaterThanNormalSpeed));
                    OnPropertyChanged(nameof(FarnsworthSpeedDetails));
                });
        }

        /// <summary>
        /// Sets the Farnsworth flag and value as one pair: null turns Farnsworth off and stores the
        /// current normal WPM as its value, any number turns it on. Values below 1 become 1, so 0
        /// or a negative speed is never stored.
        /// </summary>
        private void SetFarnsworthSpeed(int? newFarnsworthSpeed)
        {
            var value = newFarnsworthSpeed.HasValue ? newFarnsworthSpeed.Value : SpeedInWordsPerMinute;
            if (value < 1)
                value = 1;

            // Both fields are passed with their property names so that they change together under
            // a single onChanged, storing one speed instead of two intermediate ones.
            SetPropertiesCouple(
                ref useFarnsworthSpeed, newFarnsworthSpeed.HasValue, nameof(UseFarnsworthSpeed),
                ref farnsworthSpeedInWordsPerMinute, value, nameof(FarnsworthSpeedInWordsPerMinute),
                onChanged: () =>
                {
                    UpdateStandardSpeedInSettings();

                    OnPropertyChanged(nameof(FarnsworthSpeedInWordsPerMinute));
                    OnPropertyChanged(nameof(FarnsworthSpeedIsGreaterThanNormalSpeed));
                    OnPropertyChanged(nameof(FarnsworthSpeedDetails));
                });
        }

        /// <summary>
        /// Reads settings.Speed directly rather than a field, so
        /// ValidateAndLoadSpeedValuesIntoUserControls raises the change notification for it; a
        /// standard speed always yields false.
        /// </summary>
        public bool DotAndDashCustomSpeedValueIsInconsistent =>
            settings.Speed is CustomMorseSpeed customSpeed ? customSpeed.DotAndDashCustomSpeedValueIsInconsistent : false;

        public bool GapsCustomSpeedValueIsInconsistent =>
            settings.Speed is CustomMorseSpeed customSpeed ? customSpeed.GapsCustomSpeedValueIsInconsistent : false;

        /// <summary>
        /// Formats the five custom durations into the localized template in the order dot, dash,
        /// symbol gap, letter gap, word gap; a standard speed gives an empty string.
        /// </summary>
        public string CustomSpeedDetails =>
            settings.Speed is CustomMorseSpeed customSpeed ? string.Format(Strings.CustomSpeedDetails, customSpeed.DotDurationInMiliseconds, customSpeed.DashDurationInMiliseconds, customSpeed.SymbolSeparatorMiliSeconds, customSpeed.LettersSeparatorMiliSeconds, customSpeed.WordsSeparatorMiliSeconds) : string.Empty;

        /// <summary>
        /// Called from each speed setter's onChanged and from UseStandardSpeed; the clamp runs on
        /// the new object before it is stored, so settings.Speed never receives out-of-range values
        /// from the controls.
        /// </summary>
        public void UpdateStandardSpeedInSettings()
        {
            var standardSpeed = GetCurrentStandardSpeedFromControls();

            ClampSpeedToCorrectInterval(standardSpeed);

            settings.Speed = standardSpeed;
        }

        private void ClampSpeedToCorrectInterval(IMorseSpeed currentSpeed)
        {
            currentSpeed.ClampValuesToValidInterval();
        }

        private StandardMorseSpeed GetCurrentStandardSpeedFromControls()
        {
            // Throws instead of building anything when the controls show a custom speed, so
            // SpeedIsStandardSpeed must be true before any WPM setter changes a value.
            if (SpeedIsStandardSpeed)
            {
                var speedInWPM = SpeedInWordsPerMinute;

                // Reads the property rather than the field, but the Farnsworth value is used only
                // when the flag is on, so a disabled Farnsworth becomes null.
                var farnsworthSpeed = UseFarnsworthSpeed ? FarnsworthSpeedInWordsPerMinute : new int?();

                // The int WPM becomes double? because StandardMorseSpeed takes a nullable double
                // for Farnsworth; null means no Farnsworth spacing.
                var farnsworthWPM = farnsworthSpeed.HasValue ? (double)farnsworthSpeed.Value : new double?();

                return new StandardMorseSpeed(speedInWPM, farnsworthWPM);
            }
            else
            {
                throw new Exception("GetCurrentStandardSpeedFromControls - speed is not a standard speed");
            }
        }


        public string SpeedInWordsPerMinuteDetails
        {
            get
            {
                // Prepocitat WPM na LPS a dot time
                var inWpm = SpeedInWordsPerMinute;
                var lps = MorseSpeedTools.WordsPerMinuteToLettersPerSecond(inWpm);
                var dotTime = MorseSpeedTools.WordsPerMinuteToDotMilliseconds(inWpm);

                // Rounded to two decimals and printed with the current culture, so the decimal
                // separator follows the device language.
                var lpsString = Math.Round(lps, 2).ToString();
                var dotTimeString = Math.Round(dotTime, 2).ToString();

                return string.Format(Strings.SpeedDetails, inWpm, lpsString, dotTimeString);
            }
        }

        public string FarnsworthSpeedDetails
        {
            get
            {
                // Prepocitat WPM na LPS a dot time
                var inWpm = FarnsworthSpeedInWordsPerMinute;
                // Farnsworth changes only the gaps between letters, so the shown figure is the dot
                // length at the Farnsworth WPM times the default number of units in a letter gap.
                var letterSeparatorMs = MorseSpeedTools.WordsPerMinuteToDotMilliseconds(inWpm) * MorseTiming.Default.LettersSeparatorUnits;

                var letterSeparatorString = Math.Round(letterSeparatorMs, 2).ToString();

                return string.Format(Strings.FarnsworthSpeedDetails, inWpm, letterSeparatorString);
            }
        }



        /// <summary>
        /// For normal 15 and Farnsworth 20 this is true; with Farnsworth off it is always false,
        /// because the getter would return the normal speed anyway.
        /// </summary>
        public bool FarnsworthSpeedIsGreaterThanNormalSpeed => UseFarnsworthSpeed && FarnsworthSpeedInWordsPerMinute > SpeedInWordsPerMinute;

        int toneFrequency;
        public int ToneFrequency
        {
            get => toneFrequency;
            set =>
                SetProperty(ref toneFrequency, value, onChanged: () =>
                {
                    settings.ToneFrequency = value;
                });
        }

        double volume;
        public double Volume
        {
            get => volume;
            set =>
                SetProperty(ref volume, value, onChanged: () =>
                {
                    settings.Volume = value;
                });
        }

        int noiseLevel;
        public int NoiseLevel
        {
            get => noiseLevel;
            set =>
                SetProperty(ref noiseLevel, value, onChanged: () =>
                {
                    // The level indexes noiseLevels; settings hold the resulting amount, not the
                    // level.
                    var noiseAmount = ConvertNoiseLevelToAmount(value);
                    settings.NoiseAmount = noiseAmount;

                    // The percent display is derived from the level, so it changes with it.
                    OnPropertyChanged(nameof(NoiseLevelAsPercents));
                });
        }

        /// <summary>
        /// Maps each noise level to a stored amount: index 0 to 10, strictly increasing.
        /// ConvertNoiseAmountToLevel relies on that order, and ConvertNoiseLevelToAmount relies on
        /// exactly NoiseLevelMaximumValue + 1 entries.
        /// </summary>
        private double[] noiseLevels = new[]
                {
                    0.0,
                    0.001,
                    0.01,
                    0.02,
                    0.03,
                    0.04,
                    0.05,
                    0.07,
                    0.1,
                    0.2,
                    0.4,
                };

        int samplesPerSecond;
        public int SamplesPerSecond
        {
            get => samplesPerSecond;
            set =>
                SetProperty(ref samplesPerSecond, value, onChanged: () =>
                {
                    settings.SamplesPerSecond = value;
                });
        }


        bool allowErrorReporting = true;
        public bool AllowErrorReporting
        {
            get => allowErrorReporting;
            set =>
                SetProperty(ref allowErrorReporting, value, onChanged: () =>
                {
                    // Stored in the Logger, not in settings, and LoadSettings reads it back from
                    // the Logger.
                    Logger.IsRemoteErrorReportingEnabled = value;
                });
        }


        public ICommand ViewPrivacyPolicyCommand { get; protected set; }
        public ICommand ResetToDefaultCommand { get; protected set; }
        public ICommand UseStandardSpeedCommand { get; protected set; }


        /// <summary>
        /// toastService may be null; ComposeEmail calls it with a null-conditional. Settings are
        /// loaded before the commands are created, so nothing runs before the properties are
        /// filled.
        /// </summary>
        public SettingsViewModel(IToast toastService)
        {
            this.toastService = toastService;

            this.settingsRepository = new SettingsRepository();
            this.settings = new ApplicationSettings(settingsRepository);
            this.languageSelector = new LanguageSelectorService();
            this.morseCodeVersionsService = new MorseCodeVersionsService();

            LoadSettings();

            ResetToDefaultCommand = new AsyncCommand(ResetToDefault);
            UseStandardSpeedCommand = new Command(UseStandardSpeed);
            ViewPrivacyPolicyCommand = new AsyncCommand(ViewPrivacyPolicy);
        }

        private async Task ResetToDefault()
        {
            // Nothing is cleared unless the user confirms.
            var confirmed = await confirmationDialog.DisplayDialogAsync(Strings.ResetSettings, Strings.ResetSettingsConfirmation, Strings.OK, Strings.Cancel);

            if (confirmed)
            {
                // Uses a fresh repository and settings instance; the local settings shadows the
                // field, so this view model's loaded values are not changed by the calls below.
                var repository = new SettingsRepository();
                var settings = new ApplicationSettings(repository);

                settings.ClearAll();
                // Forces the cleared state to storage before defaults are re-established on top of
                // it.
                await settings.ForceSaveAsync();

                // Initialize MorseCode version to its default value
                MorseCodeVersionHelper.EnsureMorseCodeVersionIsSet(settings);

                // Load the correct language
                var app = (App)Application.Current;
                var systemLanguage = app.SystemLanguage;
                var languageSelector = new LanguageSelectorService();
                // Picks the language again from the system language and saves it, since ClearAll
                // removed the stored language code.
                languageSelector.SelectLanguageOnStartAndSaveItToSettings(settings, systemLanguage);

                // Clear the cache
                try
                {
                    // Cache and learning-weight clearing are each wrapped separately, so one
                    // failure is logged and the reset continues.
                    SoundFilesCache.ClearCachedFiles();
                }
                catch (Exception exc)
                {
                    Logger.LogErrorJustOnce("ResetSettingsCachedFiles", "Error clearing cached files when the settings are reseted.", exc);
                }

                // Clears weights of all words from the last learning implemented to take into account the last times when the words were seen
                try
                {
                    var learningSessionsRepository = await LearningSessionsRepository.GetInstanceAsync();
                    await learningSessionsRepository.ClearWeightsFromLastLearning();
                }
                catch (Exception exc)
                {
                    Logger.LogErrorJustOnce("ResetSettingsCachedFiles", "Error clearing cached files when the settings are reseted.", exc);
                }

                // Reset UI
                app.MainPage = new AppShell();

                // ? Main thread in certain situations gets blocked by the following navigation back to the settings page.
                try
                {
                    // ConfigureAwait(false) means the rest of this method may continue off the UI
                    // thread.
                    await Shell.Current.GoToAsync(new ShellNavigationState(@"//settings")).ConfigureAwait(false);
                }
                catch (Exception exc)
                {
                    Logger.LogError("Error when navigating back to the settings page after the settings are reset to their default values.", exc);
                }
            }
        }

        public void LoadSettings()
        {
            // First initialize language version!

            string currentLanguageVersionCode = !string.IsNullOrEmpty(settings.LanguageCode) ? settings.LanguageCode : languageSelector.GetCurrentLanguage(false).Code;

            // Assigns the field, not the property, so loading neither writes the language back nor
            // calls SwitchLanguage; the value is null if the code is not among the supported
            // languages.
            languageVersion = SupportedLanguages.FirstOrDefault(language => language.Code == currentLanguageVersionCode);

            supportedMorseCodeVersions = morseCodeVersionsService.AllOrdered;
            // Goes through the property, which ignores null, so a saved file name with no matching
            // version keeps the field unset.
            MorseCodeVersion = supportedMorseCodeVersions.FirstOrDefault(version => version.FileName == settings.MorseCodeVersionJsonFileName);

            LettersSeparator = settings.LettersSeparator;
            WordsSeparator = settings.WordsSeparator;
            AutodetectTranslationDirection = settings.AutodetectTranslationDirection;
            TranslateQCodes = settings.TranslateQCodes;
            ShareTranslationUsingSimpleDotsAndDashes = settings.ShareTranslationUsingSimpleDotsAndDashes;
            SwitchDotAndDashButtonsPosition = settings.SwitchDotAndDashButtonsPosition;

            // Speed comes from settings.Speed as one object and goes through validation, instead
            // of the field-by-field copies used for the other values.
            ReloadSpeedFromSettingsIntoUserControls();

            ToneFrequency = settings.ToneFrequency;
            Volume = this.settings.Volume;
            // The saved amount is converted to the nearest level at or below it, so amounts
            // between table entries round down.
            NoiseLevel = ConvertNoiseAmountToLevel(this.settings.NoiseAmount);
            SamplesPerSecond = this.settings.SamplesPerSecond;
            UseLegacySoundPlayerOnUwp = this.settings.UseLegacySoundPlayerOnUwp;
            UseLegacyFlashlightOnAndroid = this.settings.UseLegacyFlashlightOnAndroid;


            TimerMode = settings.LearningTimerMode;
            TimeLimitForAnswerSeconds = settings.TimeLimitForAnswerSeconds;
            UseVibrationsForLearning = settings.UseVibrationsForLearning;

            EvaluateAnswersImmediatelyWithoutConfirmation = settings.EvaluateAnswersImmediatelyWithoutConfirmation;
            ShowNextQuestionAfterCorrectAnswer = settings.ShowNextQuestionAfterCorrectAnswer;
            ShowNextQuestionAfterIncorrectAnswer = settings.ShowNextQuestionAfterIncorrectAnswer;

            AllowErrorReporting = Logger.IsRemoteErrorReportingEnabled;
        }

        public void UseStandardSpeed()
        {
            // Does nothing when the current speed is already standard.
            if (this.settings.Speed is CustomMorseSpeed customSpeed)
            {
                // Converts the custom durations to the closest standard speed and clamps it, like
                // any other speed that is stored.
                var speed = customSpeed.ToNearestStandardMorseSpeed();

                ClampSpeedToCorrectInterval(speed);

                // Must come before the WPM setter, whose onChanged calls
                // UpdateStandardSpeedInSettings; that method throws while the flag is false.
                SpeedIsStandardSpeed = true;
                // The cast truncates, so 17.8 WPM becomes 17.
                SpeedInWordsPerMinute = (int)speed.WordsPerMinute;
                var farnsworthSpeed = (int?)speed.FarnsworthWordsPerMinute;
                // A Farnsworth speed equal to the normal speed changes no spacing, so it is
                // treated as none: 18 and 18 turn Farnsworth off.
                if (farnsworthSpeed == SpeedInWordsPerMinute)
                    farnsworthSpeed = null;

                SetFarnsworthSpeed(farnsworthSpeed);
                // Stores the speed explicitly because the setters may see values equal to the
                // current ones and not call their callbacks, which would leave the custom speed in
                // settings.
                UpdateStandardSpeedInSettings();
            }
        }

        public void ReloadSpeedFromSettingsIntoUserControls()
        {
            ValidateAndLoadSpeedValuesIntoUserControls(settings.Speed);
        }

        /// <summary>
        /// Clamps the incoming object first, so the controls never show a value outside the valid
        /// interval.
        /// </summary>
        private void ValidateAndLoadSpeedValuesIntoUserControls(IMorseSpeed speed)
        {
            ClampSpeedToCorrectInterval(speed);

            if (speed is StandardMorseSpeed standardSpeed)
            {
                SpeedIsStandardSpeed = true;
                // Sets the flag before the WPM, because the WPM setter writes a standard speed
                // into settings through UpdateStandardSpeedInSettings; SetFarnsworthSpeed then
                // stores the speed again with its Farnsworth part.
                SpeedInWordsPerMinute = (int)standardSpeed.WordsPerMinute;
                var farnsworthSpeed = (int?)standardSpeed.FarnsworthWordsPerMinute;
                SetFarnsworthSpeed(farnsworthSpeed);
            }
            else if (speed is CustomMorseSpeed customSpeed)
            {
                // A custom speed only hides the standard controls; the WPM fields keep their old
                // values and settings.Speed is left unchanged.
                SpeedIsStandardSpeed = false;
            }
            else
            {
                throw new ApplicationException("Unsupported speed type.");
            }

            // These three read settings.Speed directly rather than fields, so nothing else raises
            // their change events after a reload.
            OnPropertyChanged(nameof(CustomSpeedDetails));
            OnPropertyChanged(nameof(DotAndDashCustomSpeedValueIsInconsistent));
            OnPropertyChanged(nameof(GapsCustomSpeedValueIsInconsistent));
        }

        private async Task ViewPrivacyPolicy()
        {
            await Shell.Current.GoToAsync("//settings/privacyPolicy");
        }

        public ICommand ComposeEmailCommand => new AsyncCommand(ComposeEmail);

        private async Task ComposeEmail()
        {
            try
            {
                await Xamarin.Essentials.Email.ComposeAsync(new Xamarin.Essentials.EmailMessage
                {
                    To = new List<string>(1) { "support@morseapp.example" },
                    Subject = Strings.ProgramName,
                });

                System.Console.WriteLine("Returned from ComposeAsync");
            }
            catch (Exception exc)
            {
                // The toast shows the exception message if a toast service was given; the error is
                // logged either way.
                toastService?.Show(exc.Message, true);
                Logger.LogError("Error while sending e-mail from SettingsViewModel", exc);
            }
        }

        /// <summary>
        /// Returns null when there is no page, when the prompt is cancelled or throws, when the
        /// text does not parse with the current culture, or when the value is outside [minValue,
        /// maxValue], both ends included. In-range values are truncated: 12.7 returns 12.
        /// </summary>
        public static async Task<int?> DisplayPromptAndTryGetValue(Page page, string title, double initialValue, double minValue, double maxValue)
        {
            if (page is null)
                return null;

            try
            {
                var newValueString = await page.DisplayPromptAsync(title, string.Empty, "OK", "Cancel", null, -1, Keyboard.Numeric, initialValue.ToString());

                // Cancelling gives a null string, which TryParse rejects, so cancellation ends in
                // the same null result as invalid input.
                if ((double.TryParse(newValueString, out var newValue)) && (newValue >= minValue) && (newValue <= maxValue))
                {
                    return (int)newValue;
                }
            }
            catch
            { }

            return null;
        }

        /// <summary>
        /// Like DisplayPromptAndTryGetValue but keeps the fraction and accepts either '.' or ',' as
        /// the decimal point, whatever the device culture is.
        /// </summary>
        public static async Task<double?> DisplayPromptAndTryGetDecimalValue(Page page, string title, double initialValue, double minValue, double maxValue)
        {
            if (page is null)
                return null;

            try
            {
                var newValueString = await page.DisplayPromptAsync(title, string.Empty, "OK", "Cancel", null, -1, Keyboard.Numeric, initialValue.ToString());

                // Thousands separators and exponents are not allowed, so "1,000" or "1e3" fail
                // under the '.' setting.
                var style = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign;

                // A new NumberFormatInfo uses '.' as its decimal separator, so the first attempt
                // parses "2.5" and rejects "2,5".
                var format = new NumberFormatInfo();

                var parseResult = double.TryParse(newValueString, style, format, out var parseResultValue);
                if (parseResult == false)
                {
                    // Try again with a different decimal separator setting
                    if (format.NumberDecimalSeparator == ".")
                    {
                        format.NumberDecimalSeparator = ",";
                    }
                    else
                    {
                        format.NumberDecimalSeparator = ".";
                    }

                    // The second attempt uses ',', so "2,5" becomes 2.5; if both attempts fail,
                    // the range check below rejects it.
                    parseResult = double.TryParse(newValueString, style, format, out parseResultValue);
                }

                if (parseResult && (parseResultValue >= minValue) && (parseResultValue <= maxValue))
                {
                    return parseResultValue;
                }
            }
            catch
            { }

            return null;
        }

        public int NoiseLevelAsPercents => ConvertNoiseLevelToPercents(noiseLevel);

        /// <summary>
        /// Scales by NoiseLevelMaximumValue, so level 7 gives 70 and the top level 10 gives 100.
        /// </summary>
        public int ConvertNoiseLevelToPercents(int level)
        {
            return level * NoiseLevelMaximumValue;
        }

        /// <summary>
        /// Reverses ConvertNoiseLevelToPercents with rounding down and clamping: 55 gives 5, 150
        /// gives 10, and -5 gives Floor(-0.5) = -1, which is clamped to 0.
        /// </summary>
        public int ConvertNoisePercentsToLevel(int percents)
        {
            var value = (int)Math.Floor(percents / NoiseLevelMaximumValueAsDouble);
            if (value < 0)
            {
                return 0;
            }
            if (value > NoiseLevelMaximumValue)
            {
                return NoiseLevelMaximumValue;
            }
            return value;
        }

        /// <summary>
        /// Out-of-range levels are clamped before indexing, so -3 reads noiseLevels[0] and 15 reads
        /// noiseLevels[10] instead of throwing.
        /// </summary>
        public double ConvertNoiseLevelToAmount(int level)
        {
            if (level < 0)
                level = 0;

            if (level > NoiseLevelMaximumValue)
                level = NoiseLevelMaximumValue;

            return noiseLevels[level];
        }

        /// <summary>
        /// Returns the highest index whose table amount does not exceed the given amount. For 0.015
        /// the loop passes 0.001 and 0.01 and stops at 0.02 with i = 3, returning 2; zero or
        /// negative amounts give 0.
        /// </summary>
        public int ConvertNoiseAmountToLevel(double amount)
        {
            if (amount <= noiseLevels[0])
                return 0;

            for (int i = 1; i < noiseLevels.Length; i++)
            {
                if (amount < noiseLevels[i])
                {
                    return i - 1;
                }
            }

            // Amounts at or above the last entry, such as 0.4 or 0.5, map to the top level, 10.
            return noiseLevels.Length - 1;
        }

    }
}
