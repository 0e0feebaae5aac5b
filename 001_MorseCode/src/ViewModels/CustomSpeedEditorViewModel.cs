/*
 * Edits a custom Morse speed as five millisecond durations (dot, dash, and the gaps between
 * symbols, letters and words) and moves it to and from application settings. LoadSpeedFromSettings
 * turns whatever speed is stored into a CustomMorseSpeed, clamps it and fills the five properties.
 * UpdateSpeedInSettings builds a new CustomMorseSpeed from those properties, clamps it and stores
 * it. Five invalid flags are set from outside and feed the derived invalid and inconsistency
 * properties. Each flag setter raises the change notifications for all the derived properties
 * together through CustomSpeedValidityOrConsistencyCouldHaveChanged.
 */
namespace MorseCode.ViewModels
{
    using System;

    using MorseCode.Services.Players.SendingSpeed;
    using MorseCode.Services.Settings;

    public class CustomSpeedEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Bounds in milliseconds for the dot and dash lengths. The gap bounds below allow longer
        /// values, up to 2500 ms.
        /// </summary>
        public const double MinLengthDotsAndDashesMiliseconds = 30;
        public const double MaxLengthDotsAndDashesMiliseconds = 1000;

        public const double MinLengthGapsMiliseconds = 30;
        public const double MaxLengthGapsMiliseconds = 2500;

        #region Fields
        readonly ISettingsRepository settingsRepository;
        readonly IApplicationSettings settings;

        /// <summary>
        /// Durations in milliseconds; like any int field they are zero until LoadSpeedFromSettings
        /// fills them.
        /// </summary>
        int customSpeedDot;
        int customSpeedDash;
        int customSpeedSymbolSeparator;
        int customSpeedLettersSeparator;
        int customSpeedWordsSeparator;
        /// <summary>
        /// These flags are not computed in this class; they are written through the public flag
        /// properties, and each write re-raises the derived notifications.
        /// </summary>
        bool customSpeedDotIsInvalid;
        bool customSpeedDashIsInvalid;
        bool customSpeedSymbolSeparatorIsInvalid;
        bool customSpeedLetterSeparatorIsInvalid;
        bool customSpeedWordsSeparatorIsInvalid;
        #endregion

        #region Public Properties

        /// <summary>
        /// Each duration setter stores through SetProperty with the empty
        /// CustomSpeedPropertyChanged hook. Nothing in this class re-announces the derived
        /// consistency properties on a duration change; that happens in
        /// CustomSpeedValidityOrConsistencyCouldHaveChanged, which the flag setters call.
        /// </summary>
        public int CustomSpeedDot
        {
            get => this.customSpeedDot;
            set => this.SetProperty(ref this.customSpeedDot, value, onChanged: CustomSpeedPropertyChanged);
        }

        public int CustomSpeedDash
        {
            get => this.customSpeedDash;
            set => this.SetProperty(ref this.customSpeedDash, value, onChanged: CustomSpeedPropertyChanged);
        }

        public int CustomSpeedSymbolSeparator
        {
            get => this.customSpeedSymbolSeparator;
            set => this.SetProperty(ref this.customSpeedSymbolSeparator, value, onChanged: CustomSpeedPropertyChanged);
        }

        public int CustomSpeedLettersSeparator
        {
            get => this.customSpeedLettersSeparator;
            set => this.SetProperty(ref this.customSpeedLettersSeparator, value, onChanged: CustomSpeedPropertyChanged);
        }

        public int CustomSpeedWordsSeparator
        {
            get => this.customSpeedWordsSeparator;
            set => this.SetProperty(ref this.customSpeedWordsSeparator, value, onChanged: CustomSpeedPropertyChanged);
        }

        /// <summary>
        /// Empty hook passed to all five duration setters.
        /// </summary>
        private void CustomSpeedPropertyChanged()
        {
        }

        // Note: It uses the name Invalid for boolean properties, when the text may be too weird, but it should
        // still be parsed and then clamped.
        // Or it's invalid because it's not a number.
        public bool DotOrDashCustomSpeedValueIsInvalid => CustomSpeedDotIsInvalid || CustomSpeedDashIsInvalid;
        /// <summary>
        /// Dash must be strictly longer than dot, so equal values count as inconsistent; for
        /// example, dot 100 and dash 100 gives true.
        /// </summary>
        public bool DotAndDashCustomSpeedValueIsInconsistent => CustomSpeedDot >= CustomSpeedDash;
        /// <summary>
        /// Hides the inconsistency while either the dot or dash flag is set; for example, dot
        /// flagged invalid with dot 300 and dash 100 gives false.
        /// </summary>
        public bool DotAndDashCustomSpeedValueIsInconsistentAndNotInvalid => !DotOrDashCustomSpeedValueIsInvalid && DotAndDashCustomSpeedValueIsInconsistent;

        /// <summary>
        /// True when any one of the three gap flags is set.
        /// </summary>
        public bool GapsCustomSpeedValueIsInvalid => CustomSpeedSymbolSeparatorIsInvalid || CustomSpeedLetterSeparatorIsInvalid || CustomSpeedWordsSeparatorIsInvalid;
        /// <summary>
        /// Gaps must rise strictly, symbol &lt; letters &lt; words. With symbol 100, letters 300
        /// and words 300, the test !(300 &lt; 300) makes the whole result true.
        /// </summary>
        public bool GapsCustomSpeedValueIsInconsistent => CustomSpeedSymbolSeparator >= CustomSpeedLettersSeparator || !(CustomSpeedLettersSeparator < CustomSpeedWordsSeparator);
        /// <summary>
        /// Reports a gap ordering problem only while none of the gap fields is flagged invalid.
        /// </summary>
        public bool GapsCustomSpeedValueIsInconsistentAndNotInvalid => !GapsCustomSpeedValueIsInvalid && GapsCustomSpeedValueIsInconsistent;

        // Useful to avoid going to the code behind, when there are errors
        public bool AtOneLeastCustomSpeedValueIsInvalid => DotOrDashCustomSpeedValueIsInvalid || GapsCustomSpeedValueIsInvalid;

        #endregion

        #region Public Properties (with callbacks)

        /// <summary>
        /// Setting any flag calls CustomSpeedValidityOrConsistencyCouldHaveChanged, so bound views
        /// re-read the derived properties.
        /// </summary>
        public bool CustomSpeedDotIsInvalid
        {
            get => this.customSpeedDotIsInvalid;
            set => this.SetProperty(ref this.customSpeedDotIsInvalid, value, onChanged: CustomSpeedValidityOrConsistencyCouldHaveChanged);
        }

        public bool CustomSpeedDashIsInvalid
        {
            get => this.customSpeedDashIsInvalid;
            set => this.SetProperty(ref this.customSpeedDashIsInvalid, value, onChanged: CustomSpeedValidityOrConsistencyCouldHaveChanged);
        }

        public bool CustomSpeedSymbolSeparatorIsInvalid
        {
            get => this.customSpeedSymbolSeparatorIsInvalid;
            set => this.SetProperty(ref this.customSpeedSymbolSeparatorIsInvalid,
                value, onChanged: CustomSpeedValidityOrConsistencyCouldHaveChanged);
        }

        public bool CustomSpeedLetterSeparatorIsInvalid
        {
            get => this.customSpeedLetterSeparatorIsInvalid;
            set => this.SetProperty(ref this.customSpeedLetterSeparatorIsInvalid,
                value, onChanged: CustomSpeedValidityOrConsistencyCouldHaveChanged);
        }

        public bool CustomSpeedWordsSeparatorIsInvalid
        {
            get => this.customSpeedWordsSeparatorIsInvalid;
            set => this.SetProperty(ref this.customSpeedWordsSeparatorIsInvalid,
                value, onChanged: CustomSpeedValidityOrConsistencyCouldHaveChanged);
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// The derived properties are expression-bodied with no backing field, so nothing announces
        /// them unless they are raised by name here. All seven are raised whichever flag changed.
        /// </summary>
        public void CustomSpeedValidityOrConsistencyCouldHaveChanged()
        {
            // You need to update these manually when invalidity properties change
            OnPropertyChanged(nameof(DotOrDashCustomSpeedValueIsInvalid));
            OnPropertyChanged(nameof(GapsCustomSpeedValueIsInvalid));
            OnPropertyChanged(nameof(AtOneLeastCustomSpeedValueIsInvalid));

            OnPropertyChanged(nameof(DotAndDashCustomSpeedValueIsInconsistent));
            OnPropertyChanged(nameof(GapsCustomSpeedValueIsInconsistent));

            OnPropertyChanged(nameof(DotAndDashCustomSpeedValueIsInconsistentAndNotInvalid));
            OnPropertyChanged(nameof(GapsCustomSpeedValueIsInconsistentAndNotInvalid));
        }


        /// <summary>
        /// This is to load from settings... since those settings can be any kind of speed,
        /// we convert them to their custom version, so that we can load them here.
        /// </summary>
        public void LoadSpeedFromSettings()
        {
            // StandardMorseSpeed is tested first and converted with ToCustomMorseSpeed, so both
            // branches end with the same five assignments from a CustomMorseSpeed.
            if (this.settings.Speed is StandardMorseSpeed standardSpeedToConvert)
            {
                CustomMorseSpeed convertedSpeed = standardSpeedToConvert.ToCustomMorseSpeed();

                // ... clamp your speed first (for cases, when the settings contains invalid speed already)
                ClampSpeedToCorrectInterval(convertedSpeed);

                // The clamp call returns nothing, so these reads see clamped values only through
                // changes made on convertedSpeed itself.
                CustomSpeedDot = convertedSpeed.DotDurationInMiliseconds;
                CustomSpeedDash = convertedSpeed.DashDurationInMiliseconds;
                CustomSpeedSymbolSeparator = convertedSpeed.SymbolSeparatorMiliSeconds;
                CustomSpeedLettersSeparator = convertedSpeed.LettersSeparatorMiliSeconds;
                CustomSpeedWordsSeparator = convertedSpeed.WordsSeparatorMiliSeconds;

                return;
            }

            // Here the object read from settings.Speed is passed straight to the clamp; this
            // method makes no copy of it.
            if (this.settings.Speed is CustomMorseSpeed customSpeed)
            {
                // ... clamp your speed first (for cases, when the settings contains invalid speed already)
                ClampSpeedToCorrectInterval(customSpeed);

                CustomSpeedDot = customSpeed.DotDurationInMiliseconds;
                CustomSpeedDash = customSpeed.DashDurationInMiliseconds;
                CustomSpeedSymbolSeparator = customSpeed.SymbolSeparatorMiliSeconds;
                CustomSpeedLettersSeparator = customSpeed.LettersSeparatorMiliSeconds;
                CustomSpeedWordsSeparator = customSpeed.WordsSeparatorMiliSeconds;
                return;
            }

            // Reached when Speed is neither type, including when it is null, because an is pattern
            // never matches null.
            throw new ApplicationException("Unsupported speed type.");
        }

        public void UpdateSpeedInSettings()
        {
            // A new CustomMorseSpeed is built on each call from the current five properties.
            CustomMorseSpeed currentSpeed = this.GetCurrentSpeed();

            // ... clamp your speed first (for cases, when the user was imprecise)
            ClampSpeedToCorrectInterval(currentSpeed);

            // Whatever kind of speed was stored before, the settings now hold a custom one. The
            // invalid flags are not read anywhere on this path.
            this.settings.Speed = currentSpeed;
        }
        #endregion

        #region Private Methods

        private CustomMorseSpeed GetCurrentSpeed()
        {
            return new CustomMorseSpeed
            {
                DotDurationInMiliseconds = CustomSpeedDot,
                DashDurationInMiliseconds = CustomSpeedDash,

                SymbolSeparatorMiliSeconds = CustomSpeedSymbolSeparator,
                LettersSeparatorMiliSeconds = CustomSpeedLettersSeparator,
                WordsSeparatorMiliSeconds = CustomSpeedWordsSeparator,
            };
        }

        /// <summary>
        /// Clamps the instance passed in and returns nothing, so callers read the result from that
        /// same object.
        /// </summary>
        private void ClampSpeedToCorrectInterval(CustomMorseSpeed currentSpeed)
        {
            // Clamp the values.
            currentSpeed.ClampValuesToValidInterval();
        }

        #endregion

        #region Constructors
        #endregion

        /// <summary>
        /// Each instance creates its own SettingsRepository and ApplicationSettings. In this class
        /// settingsRepository is used only as the argument to ApplicationSettings.
        /// </summary>
        public CustomSpeedEditorViewModel()
        {
            this.settingsRepository = new SettingsRepository();
            this.settings = new ApplicationSettings(this.settingsRepository);
        }
    }
}
