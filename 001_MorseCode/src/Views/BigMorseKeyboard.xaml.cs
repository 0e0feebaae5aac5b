/*
 * Sizes and orders the buttons of a Morse keyboard whose behaviour comes from MorseKeyboardBase,
 * which calls the overrides here to show or hide the space, slash, backspace and OK buttons and to
 * enable OK. Button width and height are derived from the page size given to
 * UpdateButtonsByWindowSize. That size is remembered so the buttons can be resized again whenever
 * their visibility changes. Dot and dash order and margins are computed from
 * SwitchDothAndDashButtons, and change notifications for them are raised so bound views refresh.
 */
using Xamarin.Forms;

namespace MorseCode.Views
{
    public partial class BigMorseKeyboard : MorseKeyboardBase
    {
        /// <summary>
        /// Null until UpdateButtonsByWindowSize first runs, so visibility changes before then do no
        /// resizing.
        /// </summary>
        private double? lastPageWidth;
        private double? lastPageHeight;
        /// <summary>
        /// Margin for whichever of dot or dash comes first, with 6 units on its right to separate
        /// it from the second, which has no margin.
        /// </summary>
        private Thickness firstButtonMargin = new Thickness(0, 0, 6, 0);
        private Thickness secondButtonMargin = new Thickness(0);

        public BigMorseKeyboard()
        {
            InitializeComponent();
            UpdateSeparatorSettings();
            // Raises the notifications so the starting dot and dash order and margins follow
            // SwitchDothAndDashButtons.
            UpdateDothAndDashButtonsOrder();
        }

        protected override void UpdateSeparatorButtons(bool spaceButtonVisible, string spaceButtonHelpText,
            bool slashButtonVisible, string slashButtonHelpText, bool backspaceButtonVisible, bool okButtonVisible)
        {
            AddSpaceButton.IsVisible = spaceButtonVisible;
            // Tooltip and accessibility help text get the same text, so pointer users and screen
            // readers see one hint.
            AddSpaceButton.Tooltip = spaceButtonHelpText;
            AutomationProperties.SetHelpText(AddSpaceButton, spaceButtonHelpText);
            AddSlashButton.IsVisible = slashButtonVisible;
            AddSlashButton.Tooltip = slashButtonHelpText;
            AutomationProperties.SetHelpText(AddSlashButton, slashButtonHelpText);

            BackspaceButton.IsVisible = backspaceButtonVisible;
            OkButton.IsVisible = okButtonVisible;
            
            // Showing or hiding a button changes how many share the page width, so the sizes must
            // be recomputed.
            UpdateButtonsSizeAfterVisibilityChange();
        }

        protected override void UpdateOkButtonEnabled(bool enabled)
        {
            OkButton.IsEnabled = enabled;
        }

        private void UpdateButtonsSizeAfterVisibilityChange()
        {
            if (lastPageWidth != null && lastPageHeight != null)
            {
                UpdateButtonsByWindowSize(lastPageWidth.Value, lastPageHeight.Value);
            }
        }
        
        public void UpdateButtonsByWindowSize(double pageWidth, double pageHeight)
        {
            lastPageWidth = pageWidth;
            lastPageHeight = pageHeight;
            double defaultButtonSize;
            // Height bands pick the preferred button size: below 350 it is 56, below 1024 it is
            // 72, otherwise 96.
            if (pageHeight < 350)
            {
                defaultButtonSize = 56;
            }
            else if (pageHeight < 1024)
            {
                defaultButtonSize = 72;
            }
            else
            {
                defaultButtonSize = 96;
            }

            // узнаём, сколько кнопок сейчас видимо
            int numberOfVisibleButtons = GetNumberOfVisibleButtons();
            // Each visible button is reckoned to use 10 units of margin.
            int totalWidthUsedByMargins = numberOfVisibleButtons * 10;
            
            // Высчитываем ширину кнопок в зависимости от максимального размера кнопки и ширины экрана
            
            double buttonWidth;
            // With no visible buttons this divides by zero in double arithmetic, which gives
            // infinity for a positive width, so the widest branch is taken.
            double widthForOneButton = (pageWidth - totalWidthUsedByMargins) / numberOfVisibleButtons;

            // For example, a 400 by 600 page with 6 visible buttons gives 72 and (400-60)/6 ≈
            // 56.7, so the width is 56.7. With 4 buttons it gives (400-40)/4 = 90, so the width is
            // 72. On a 1000-wide page it gives 240, so the width is 144.
            if (defaultButtonSize > widthForOneButton)
            {
                // Если ширина одной кнопки больше ширины экрана (sic!) - берём ширину кнопки равную ширине экрана
                buttonWidth = widthForOneButton;
            }
            else if (defaultButtonSize * 2 > widthForOneButton)
            {
                // Если ширина одной кнопки больше индикаяторной высоты кнопки - берём ширину кнопки равную индикаяторной высоте кнопки. 
                buttonWidth = defaultButtonSize;
            }
            else
            {
                // В остальных случаях - берём ширину кнопки вдвое больше индикаяторной высоты кнопки. 
                buttonWidth = defaultButtonSize * 2;
            }

            // Если высота кнопки больше ширины - делаем высоту такую же, как и ширина
            if (defaultButtonSize > buttonWidth)
            {
                // Clamps the height to the width so no button is taller than it is wide, as in the
                // 56.7 case.
                defaultButtonSize = buttonWidth;
            }
            
            AddSpaceButton.HeightRequest = defaultButtonSize;
            AddSpaceButton.WidthRequest = buttonWidth;
            
            AddSlashButton.HeightRequest = defaultButtonSize;
            AddSlashButton.WidthRequest = buttonWidth;

            AddDotButton.HeightRequest = defaultButtonSize;
            AddDotButton.WidthRequest = buttonWidth;
                        
            AddDashButton.HeightRequest = defaultButtonSize;
            AddDashButton.WidthRequest = buttonWidth;
            
            BackspaceButton.HeightRequest = defaultButtonSize;
            BackspaceButton.WidthRequest = buttonWidth;
            
            OkButton.HeightRequest = defaultButtonSize;
            OkButton.WidthRequest = buttonWidth;
            
            // The layout row is as tall as the buttons.
            flexLayout.HeightRequest = defaultButtonSize;
        }

        /// <summary>
        /// Counts only visible buttons, since hidden ones take no share of the width.
        /// </summary>
        private int GetNumberOfVisibleButtons()
        {
            int numberOfVisibleButtons = 0;
            if (AddSpaceButton.IsVisible)
            {
                numberOfVisibleButtons++;
            }
            
            if (AddSlashButton.IsVisible)
            {
                numberOfVisibleButtons++;
            }

            if (AddDotButton.IsVisible)
            {
                numberOfVisibleButtons++;
            }
            
            if (AddDashButton.IsVisible)
            {
                numberOfVisibleButtons++;
            }

            if (BackspaceButton.IsVisible)
            {
                numberOfVisibleButtons++;
            }
            
            if (OkButton.IsVisible)
            {
                numberOfVisibleButtons++;
            }

            return numberOfVisibleButtons;
        }

        /// <summary>
        /// Dot comes first (order 0) unless the switch is on.
        /// </summary>
        public int DotButtonOrder => SwitchDothAndDashButtons ? 1 : 0;

        public int DashButtonOrder => SwitchDothAndDashButtons ? 0 : 1;

        public Thickness DotButtonMargin => SwitchDothAndDashButtons ? secondButtonMargin : firstButtonMargin;

        public Thickness DashButtonMargin => SwitchDothAndDashButtons ? firstButtonMargin : secondButtonMargin;

        protected override void UpdateDothAndDashButtonsOrder()
        {
            // All four properties depend on the same flag, so each needs its own notification.
            OnPropertyChanged(nameof(DotButtonOrder));
            OnPropertyChanged(nameof(DashButtonOrder));
            OnPropertyChanged(nameof(DotButtonMargin));
            OnPropertyChanged(nameof(DashButtonMargin));
        }
    }
}
