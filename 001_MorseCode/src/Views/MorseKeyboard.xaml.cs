/*
 * Drives the controls of a Morse keyboard view defined in XAML. The base class supplies separator
 * visibility, help text, OK-button enablement and the dot/dash swap flag, and calls the overrides
 * here to push them onto the buttons. Dot and dash order and margins are computed properties whose
 * change notifications let bindings re-read them.
 */
using MorseCode.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorseKeyboard : MorseKeyboardBase
    {
        public MorseKeyboard() : base()
        {
            // The named buttons exist only after InitializeComponent, so both update calls must
            // follow it.
            InitializeComponent();
            UpdateSeparatorSettings();
            UpdateDothAndDashButtonsOrder();
        }

        protected override void UpdateSeparatorButtons(bool spaceButtonVisible,
                                                       string spaceButtonHelpText,
                                                       bool slashButtonVisible,
                                                       string slashButtonHelpText,
                                                       bool backspaceButtonVisible,
                                                       bool okButtonVisible)
        {
            AddSpaceButton.IsVisible = spaceButtonVisible;
            AddSpaceButton.Tooltip = spaceButtonHelpText;
            // The same string serves as the pointer tooltip and the screen-reader help text.
            AutomationProperties.SetHelpText(AddSpaceButton, spaceButtonHelpText);

            AddSlashButton.IsVisible = slashButtonVisible;
            AddSlashButton.Tooltip = slashButtonHelpText;
            AutomationProperties.SetHelpText(AddSlashButton, slashButtonHelpText);

            BackspaceButton.IsVisible = backspaceButtonVisible;

            OkButton.IsVisible = okButtonVisible;
        }

        /// <summary>
        /// All six buttons get one width, so the keys stay the same size.
        /// </summary>
        public void SetButtonsWidth(double buttonWidth)
        {
            DotButton.WidthRequest = buttonWidth;
            DashButton.WidthRequest = buttonWidth;
            AddSpaceButton.WidthRequest = buttonWidth;
            AddSlashButton.WidthRequest = buttonWidth;
            BackspaceButton.WidthRequest = buttonWidth;
            OkButton.WidthRequest = buttonWidth;
        }

        protected override void UpdateOkButtonEnabled(bool enabled)
        {
            OkButton.IsEnabled = enabled;
        }

        /// <summary>
        /// When SwitchDothAndDashButtons is true, dash takes position 0 and dot position 1.
        /// </summary>
        public int DotButtonOrder => SwitchDothAndDashButtons ? 1 : 0;
        public int DashButtonOrder => SwitchDothAndDashButtons ? 0 : 1;

        /// <summary>
        /// The first-position button carries the 6-unit right gap, so the margin follows position,
        /// not the button.
        /// </summary>
        public Thickness DotButtonMargin => SwitchDothAndDashButtons ? secondButtonMargin : firstButtonMargin;
        public Thickness DashButtonMargin => SwitchDothAndDashButtons ? firstButtonMargin : secondButtonMargin;

        private Thickness firstButtonMargin = new Thickness(0, 0, 6, 0);
        private Thickness secondButtonMargin = new Thickness(0);

        /// <summary>
        /// Values are recomputed from SwitchDothAndDashButtons when read, so raising notifications
        /// is enough.
        /// </summary>
        protected override void UpdateDothAndDashButtonsOrder()
        {
            OnPropertyChanged(nameof(DotButtonOrder));
            OnPropertyChanged(nameof(DashButtonOrder));

            OnPropertyChanged(nameof(DotButtonMargin));
            OnPropertyChanged(nameof(DashButtonMargin));
        }
    }
}
