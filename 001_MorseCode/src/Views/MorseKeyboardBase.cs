/*
 * Holds the shared behaviour of Morse input keyboards, while subclasses lay out the buttons and
 * wire them to the protected handlers. Those handlers raise CharacterInserted with ".", "-", " "
 * or "/", or raise CharacterDeleted or OkClicked. Changes to the separator strings and the button
 * flags pass through UpdateSeparatorSettings, which works out which buttons are visible and their
 * help texts, then hands the result to the abstract UpdateSeparatorButtons. A single sending key
 * can also be used: a press records the time, and the release classifies the hold as a dot or a
 * dash against Speed.
 */
using System;
using System.Windows.Input;
using MorseCode.Resources;
using MorseCode.Services.Players.SendingSpeed;
using Xamarin.Forms;


namespace MorseCode.Views
{
    public abstract class MorseKeyboardBase: ContentView
    {
        #region bindable properties

        public static readonly BindableProperty OkCommandProperty =
            BindableProperty.Create(nameof(OkCommand), typeof(ICommand), typeof(MorseKeyboardBase), null, BindingMode.OneWay);

        public static readonly BindableProperty OkCommandParameterProperty =
            BindableProperty.Create(nameof(OkCommandParameter), typeof(object), typeof(MorseKeyboardBase), null, BindingMode.OneWay);

        public static readonly BindableProperty OkButtonTooltipProperty =
            BindableProperty.Create(nameof(OkButtonTooltip), typeof(string), typeof(MorseKeyboardBase), null, BindingMode.OneWay);

        /// <summary>
        /// Each of these four flags recomputes the button layout when it changes. Backspace and OK
        /// are included because UpdateSeparatorSettings also passes their state on to the subclass.
        /// </summary>
        public static readonly BindableProperty CharsSeparatorButtonEnabledProperty =
             BindableProperty.Create(nameof(CharsSeparatorButtonEnabled), typeof(bool), typeof(MorseKeyboard), true, BindingMode.OneWay,
                 propertyChanged: (obj, oldValue, newValue) => (obj as MorseKeyboardBase)?.UpdateSeparatorSettings());

        public static readonly BindableProperty WordsSeparatorButtonEnabledProperty =
            BindableProperty.Create(nameof(WordsSeparatorButtonEnabled), typeof(bool), typeof(MorseKeyboard), true, BindingMode.OneWay,
                propertyChanged: (obj, oldValue, newValue) => (obj as MorseKeyboardBase)?.UpdateSeparatorSettings());
        
        public static readonly BindableProperty BackspaceButtonEnabledProperty =
            BindableProperty.Create(nameof(BackspaceButtonEnabled), typeof(bool), typeof(MorseKeyboard), true, BindingMode.OneWay,
                propertyChanged: (obj, oldValue, newValue) => (obj as MorseKeyboardBase)?.UpdateSeparatorSettings());

        public static readonly BindableProperty OkButtonIsVisibleProperty =
            BindableProperty.Create(nameof(OkButtonIsVisible), typeof(bool), typeof(MorseKeyboard), false, BindingMode.OneWay,
                propertyChanged: (obj, oldValue, newValue) => (obj as MorseKeyboardBase)?.UpdateSeparatorSettings());

        /// <summary>
        /// Speed supplies the dot and dash durations that SendingKeyReleased compares a key hold
        /// against.
        /// </summary>
        public static readonly BindableProperty SpeedProperty =
            BindableProperty.Create(nameof(Speed), typeof(IMorseSpeed), typeof(MorseKeyboardBase), StandardMorseSpeed.Default, BindingMode.OneWay);

        /// <summary>
        /// A change calls a virtual hook that does nothing here, so the reordering exists only in
        /// subclasses that override it.
        /// </summary>
        public static readonly BindableProperty SwitchDothAndDashButtonsProperty =
            BindableProperty.Create(nameof(SwitchDothAndDashButtons), typeof(bool), typeof(MorseKeyboardBase), false, BindingMode.OneWay,
                propertyChanged: (obj, oldValue, newValue) => (obj as MorseKeyboardBase)?.UpdateDothAndDashButtonsOrder());

        #endregion bindable properties

        #region events

        public delegate void CharacterInsertedEventHandler(object sender, CharacterInsertedEventArgs e);
        public event CharacterInsertedEventHandler CharacterInserted;
        public event EventHandler CharacterDeleted;

        public event EventHandler OkClicked;

        #endregion events

        #region public Properties

        public ICommand OkCommand
        {
            get { return (ICommand)GetValue(OkCommandProperty); }
            set { SetValue(OkCommandProperty, value); }
        }

        public object OkCommandParameter
        {
            get { return GetValue(OkCommandParameterProperty); }
            set { SetValue(OkCommandParameterProperty, value); }
        }

        public string OkButtonTooltip
        {
            get { return (string)GetValue(OkButtonTooltipProperty); }
            set { SetValue(OkButtonTooltipProperty, value); }
        }

        public bool CharsSeparatorButtonEnabled
        {
            get { return (bool)GetValue(CharsSeparatorButtonEnabledProperty); }
            set {SetValue(CharsSeparatorButtonEnabledProperty, value); }
        }

        /// <summary>
        /// Separators are plain properties rather than bindable ones. The setter rebuilds the
        /// buttons and raises PropertyChanged only when the text actually changes.
        /// </summary>
        private string charsSeparator = "/";
        public string CharsSeparator
        {
            get { return charsSeparator; }
            set
            {
                if (charsSeparator != value)
                {
                    charsSeparator = value;
                    UpdateSeparatorSettings();
                    OnPropertyChanged(nameof(CharsSeparator));
                }
            }
        }


        public bool WordsSeparatorButtonEnabled
        {
            get { return (bool)GetValue(WordsSeparatorButtonEnabledProperty); }
            set { SetValue(WordsSeparatorButtonEnabledProperty, value); }
        }

        /// <summary>
        /// With the defaults "/" and "//", the space button is hidden, the slash button is shown,
        /// and the slash help text describes one slash between characters and two between words.
        /// </summary>
        private string wordsSeparator = "//";
        public string WordsSeparator
        {
            get { return wordsSeparator; }
            set
            {
                if (wordsSeparator != value)
                {
                    wordsSeparator = value;
                    UpdateSeparatorSettings();
                    OnPropertyChanged(nameof(WordsSeparator));
                }
            }
        }

        public bool BackspaceButtonEnabled
        {
            get { return (bool)GetValue(BackspaceButtonEnabledProperty); }
            set { SetValue(BackspaceButtonEnabledProperty, value); }
        }

        public bool OkButtonIsVisible
        {
            get { return (bool)GetValue(OkButtonIsVisibleProperty); }
            set { SetValue(OkButtonIsVisibleProperty, value); }
        }

        public IMorseSpeed Speed
        {
            get { return (IMorseSpeed)GetValue(SpeedProperty); }
            set { SetValue(SpeedProperty, value); }
        }

        public bool SwitchDothAndDashButtons
        {
            get { return (bool)GetValue(SwitchDothAndDashButtonsProperty); }
            set { SetValue(SwitchDothAndDashButtonsProperty, value); }
        }

        #endregion public Properties

        protected virtual void UpdateDothAndDashButtonsOrder() { }

        public void UpdateSeparatorSettings()
        {
            // A button is shown when any enabled separator contains its character. For example,
            // CharsSeparator " " with WordsSeparator "/" shows both buttons, while a disabled
            // separator has no effect on visibility.
            bool spaceButtonIsVisible = (CharsSeparatorButtonEnabled && CharsSeparator.Contains(" "))
                || (WordsSeparatorButtonEnabled && WordsSeparator.Contains(" "));
            bool slashButtonIsVisible = (CharsSeparatorButtonEnabled && CharsSeparator.Contains("/"))
                || (WordsSeparatorButtonEnabled && WordsSeparator.Contains("/"));
            string spaceButtonHelpText = Strings.AddSpace;
            string slashButtonHelpText = Strings.AddSlash;

            // Only the exact pairs " "/"/" and " "/"  " get the space-based texts. Every other
            // combination, including the defaults, falls through to the slash description.
            if (CharsSeparator == " " && WordsSeparator == "/")
            {
                spaceButtonHelpText += " " + Strings.SingleSpaceDividesCharacters;
                slashButtonHelpText += " " + Strings.SingleSlashDividesWords;
            }
            else if (CharsSeparator == " " && WordsSeparator == "  ")
            {
                spaceButtonHelpText += " " + Strings.SingleSpaceDividesCharacters + " " + Strings.TwoSpacesDivideWords;
            }
            else
            {
                slashButtonHelpText += " " + Strings.SingleSlashDividesCharacters + " " + Strings.TwoSlashesDivideWords;
            }

            UpdateSeparatorButtons(spaceButtonIsVisible, spaceButtonHelpText,
                slashButtonIsVisible, slashButtonHelpText,
                BackspaceButtonEnabled, OkButtonIsVisible);
        }

        protected abstract void UpdateSeparatorButtons(bool spaceButtonVisible, string spaceButtonHelpText,
            bool slashButtonVisible, string slashButtonHelpText,
            bool backspaceButtonVisible, bool okButtonVisible);

        protected ICommand InsertCharacterCommand { get; set; }

        protected ICommand DeleteCharacterCommand { get; set; }

        public MorseKeyboardBase()
        {
            // Deleting through this command raises the same CharacterDeleted event as
            // DeleteCharButtonClicked.
            DeleteCharacterCommand = new Command(() => CharacterDeleted?.Invoke(this, EventArgs.Empty));
        }

        protected void InsertCharButtonClicked(string character)
        {
            CharacterInserted?.Invoke(this, new CharacterInsertedEventArgs(character));
        }

        protected void InsertDotButtonClicked(object sender, EventArgs e)
        {
            InsertCharButtonClicked(".");
        }

        protected void InsertDashButtonClicked(object sender, EventArgs e)
        {
            InsertCharButtonClicked("-");
        }

        protected void InsertSpaceButtonClicked(object sender, EventArgs e)
        {
            InsertCharButtonClicked(" ");
        }

        protected void InsertSlashButtonClicked(object sender, EventArgs e)
        {
            InsertCharButtonClicked("/");
        }

        protected void DeleteCharButtonClicked(object sender, EventArgs e)
        {
            CharacterDeleted?.Invoke(this, EventArgs.Empty);
        }

        protected void OkButonClicked(object sender, EventArgs e)
        {
            OkClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This is null while no sending key is held, and it is set on press and cleared on
        /// release.
        /// </summary>
        private DateTime? sendingKeyPressedTime;

        protected double SendingKeyPressedDurationMs
        {
            // Subtracting now from the press time gives a negative span, which is negated to get
            // the elapsed time. For example, a press 150 ms ago gives -150 × -1 = 150. With no
            // recorded press, the null propagates and the result is 0.
            get => (-1 * sendingKeyPressedTime?.Subtract(DateTime.UtcNow).TotalMilliseconds) ?? 0;
        }

        protected void SendingKeyPressed(object sender, EventArgs e)
        {
            sendingKeyPressedTime = DateTime.UtcNow;
        }

        protected void SendingKeyReleased(object sender, EventArgs e)
        {
            double ms = SendingKeyPressedDurationMs;
            // The timestamp is cleared before the early return, so a release with no matching
            // press measures 0 and inserts nothing.
            sendingKeyPressedTime = null;
            if (ms <= 0) return;

            // The threshold is the midpoint of the dot and dash lengths. With a 60 ms dot and a
            // 180 ms dash the midpoint is 120, so a 100 ms hold gives "." and a hold of 120 ms or
            // more gives "-".
            double averageTimeMs = (Speed.DotDurationInMiliseconds + Speed.DashDurationInMiliseconds) / 2;
            if (ms < averageTimeMs)
                InsertCharButtonClicked(".");
            else
                InsertCharButtonClicked("-");
        }

        /// <summary>
        /// This is an empty hook in the base class, and subclasses that own an OK button override
        /// it to toggle that button.
        /// </summary>
        protected virtual void UpdateOkButtonEnabled(bool enabled) { }
    }
}
