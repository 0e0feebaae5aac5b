/*
 * Edits four extra sound delays in milliseconds, before and after playback for learning and for
 * the translator, and copies them to and from application settings. LoadDelaysFromSettings fills
 * the four properties and UpdateDelaysInSettings writes them back one by one. Neither path clamps
 * the values or checks the flags. Four invalid flags, set from outside, combine into
 * AtLeastOneDelayIsInvalid. DelaysValidityCouldHaveChanged re-announces that property whenever a
 * flag setter runs.
 */
namespace MorseCode.ViewModels
{
    using MorseCode.Services.Settings;

    public class DeveloperSoundSettingsViewModel : ViewModelBase
    {
        #region Constants
        /// <summary>
        /// Millisecond bounds for each delay; no method in this class applies them.
        /// </summary>
        public const double MinDelayMiliseconds = 0;
        public const double MaxDelayMiliseconds = 800;
        #endregion

        #region Fields
        readonly ISettingsRepository settingsRepository;
        readonly IApplicationSettings settings;

        /// <summary>
        /// Delay values stay zero until LoadDelaysFromSettings runs.
        /// </summary>
        int learningExtraDelayBefore;
        int learningExtraDelayAfter;
        int translatorExtraDelayBefore;
        int translatorExtraDelayAfter;
        bool learningExtraDelayBeforeInvalid;
        bool learningExtraDelayAfterInvalid;
        bool translatorExtraDelayBeforeInvalid;
        bool translatorExtraDelayAfterInvalid;
        #endregion

        #region Public Properties
        /// <summary>
        /// Setters go through SetProperty with the empty DelaysChanged hook, so changing a delay
        /// does not re-raise AtLeastOneDelayIsInvalid.
        /// </summary>
        public int LearningExtraDelayBefore
        {
            get => this.learningExtraDelayBefore;
            set => this.SetProperty(ref this.learningExtraDelayBefore, value, onChanged: DelaysChanged);
        }

        public int LearningExtraDelayAfter
        {
            get => this.learningExtraDelayAfter;
            set => this.SetProperty(ref this.learningExtraDelayAfter, value, onChanged: DelaysChanged);
        }

        public int TranslatorExtraDelayBefore
        {
            get => this.translatorExtraDelayBefore;
            set => this.SetProperty(ref this.translatorExtraDelayBefore, value, onChanged: DelaysChanged);
        }

        public int TranslatorExtraDelayAfter
        {
            get => this.translatorExtraDelayAfter;
            set => this.SetProperty(ref this.translatorExtraDelayAfter, value, onChanged: DelaysChanged);
        }

        private void DelaysChanged()
        {
        }

        /// <summary>
        /// Computed on each read with no backing field, so it must be raised by name whenever a
        /// flag changes.
        /// </summary>
        public bool AtLeastOneDelayIsInvalid => LearningExtraDelayBeforeInvalid || LearningExtraDelayAfterInvalid || TranslatorExtraDelayBeforeInvalid || TranslatorExtraDelayAfterInvalid;
        #endregion

        #region Public Properties (with callbacks)
        /// <summary>
        /// Each flag setter calls DelaysValidityCouldHaveChanged as its change hook.
        /// </summary>
        public bool LearningExtraDelayBeforeInvalid
        {
            get => this.learningExtraDelayBeforeInvalid;
            set => this.SetProperty(ref this.learningExtraDelayBeforeInvalid, value, onChanged: DelaysValidityCouldHaveChanged);
        }

        public bool LearningExtraDelayAfterInvalid
        {
            get => this.learningExtraDelayAfterInvalid;
            set => this.SetProperty(ref this.learningExtraDelayAfterInvalid, value, onChanged: DelaysValidityCouldHaveChanged);
        }

        public bool TranslatorExtraDelayBeforeInvalid
        {
            get => this.translatorExtraDelayBeforeInvalid;
            set => this.SetProperty(ref this.translatorExtraDelayBeforeInvalid, value, onChanged: DelaysValidityCouldHaveChanged);
        }

        public bool TranslatorExtraDelayAfterInvalid
        {
            get => this.translatorExtraDelayAfterInvalid;
            set => this.SetProperty(ref this.translatorExtraDelayAfterInvalid, value, onChanged: DelaysValidityCouldHaveChanged);
        }
        #endregion


        /// <summary>
        /// Raises the one derived property. It is public, so code outside the flag setters can
        /// raise it too.
        /// </summary>
        public void DelaysValidityCouldHaveChanged()
        {
            // You need to update these manually when validity or consistency properties change
            OnPropertyChanged(nameof(AtLeastOneDelayIsInvalid));
        }

        #region Public Methods


        /// <summary>
        /// This is to load from settings... 
        /// </summary>
        public void LoadDelaysFromSettings()
        {
            // Values are copied exactly as stored; values outside 0 to 800 are kept unchanged.
            LearningExtraDelayBefore = this.settings.LearningExtraDelayBeforeMs;
            LearningExtraDelayAfter = this.settings.LearningExtraDelayAfterMs;
            TranslatorExtraDelayBefore = this.settings.TranslatorExtraDelayBeforeMs;
            TranslatorExtraDelayAfter = this.settings.TranslatorExtraDelayAfterMs;
        }

        public void UpdateDelaysInSettings()
        {
            // Written to settings property by property; the invalid flags are not consulted first.
            this.settings.LearningExtraDelayBeforeMs = LearningExtraDelayBefore;
            this.settings.LearningExtraDelayAfterMs = LearningExtraDelayAfter;
            this.settings.TranslatorExtraDelayBeforeMs = TranslatorExtraDelayBefore;
            this.settings.TranslatorExtraDelayAfterMs = TranslatorExtraDelayAfter;
        }
        #endregion

        #region Private Methods
        #endregion

        #region Constructors
        #endregion

        /// <summary>
        /// Like the speed editor, this builds its own SettingsRepository and ApplicationSettings
        /// instead of receiving them.
        /// </summary>
        public DeveloperSoundSettingsViewModel()
        {
            this.settingsRepository = new SettingsRepository();
            this.settings = new ApplicationSettings(this.settingsRepository);
        }
    }
}
