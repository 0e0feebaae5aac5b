/*
 * Runs the Morse translation screen: it builds the view model with settings and platform services,
 * adjusts icons and buttons per platform, and on every appearance reloads settings into the view
 * model and both Morse keyboards. Size, theme and view model events are subscribed in OnAppearing
 * and removed in OnDisappearing. Window size changes choose between the normal and big keyboard
 * and, on Android, one of four button size tiers that drive grid rows, button sizes and the
 * three-dots menu height. buttonsSizeLastValue caches the applied tier so layout is only rewritten
 * on a change, and threeDotsMenuOpened makes the toolbar item toggle the overlay menu.
 */
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.Services.Settings;
using MorseCode.ValueConverters;
using MorseCode.ViewModels;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MorseCode.Views.Translating
{
    public partial class TranslationPage : ContentPage
    {
        /// <summary>
        /// Recomputed by ShouldUseBigKeyboard in the constructor, OnAppearing and
        /// WindowSizeChanged; because the setter is private and no notification is raised
        /// automatically, every change is followed by OnPropertyChanged so bindings on the page see
        /// it.
        /// </summary>
        public bool UseBigMorseKeyboard { get; private set; }

        /// <summary>
        /// Created once in the constructor and shared as the BindingContext of the page and of the
        /// options menu's inner view.
        /// </summary>
        private TranslationViewModel viewModel;

        /// <summary>
        /// Set by OpenMenuAsync and cleared by CloseMenuAsync; the toolbar command reads it to
        /// decide whether a tap opens or closes the menu.
        /// </summary>
        private bool threeDotsMenuOpened = false;

        /// <summary>
        /// Last button size tier applied by SetButtonsSizeAccordingToScreen; sizes are only
        /// rewritten when a new tier differs from it, and the three-dots menu item height is
        /// derived from it.
        /// </summary>
        private TranslatorButtonsSize buttonsSizeLastValue;

        public TranslationPage()
        {
            Logger.SetPage(nameof(TranslationPage));

            var settings = new ApplicationSettings(new SettingsRepository());

            var toast = DependencyService.Get<IToast>();
            var textFileLoader = DependencyService.Get<ITextFileLoader>();
            var textFileSaver = DependencyService.Get<ITextFileSaver>();

            // Settings and the toast, file loader and file saver services are resolved here and
            // handed to the view model, which keeps them for its commands.
            viewModel = new TranslationViewModel(settings, toast, textFileLoader, textFileSaver);
            // The context is set before InitializeComponent so bindings created from XAML resolve
            // against the view model right away.
            BindingContext = viewModel;
            InitializeComponent();

            // Named elements such as switchTranslationDirectionButton are only assigned by
            // InitializeComponent, so these platform tweaks must come after it; other platforms
            // keep the source given in XAML.
            if (PlatformHelper.IsAndroid)
            {
                switchTranslationDirectionButton.Source = new FileImageSource { File = "baseline_swap_vert_24" };
            }
            else if (PlatformHelper.IsWindows)
            {
                // Windows draws the icon from a font glyph instead of an image file and needs
                // extra padding around it.
                switchTranslationDirectionButton.Source = new FontImageSource
                {
                    FontFamily = "Segoe MDL2 Assets",
                    Glyph = "\uE8CB",
                    Size = 15
                };
                switchTranslationDirectionButton.Padding = new Thickness(7.5);
            }

            if (PlatformHelper.IsComputerOrTelevision)
            {
                // Vibration and flashlight playback are hidden on computers and televisions.
                playByVibrationButton.IsVisible = false;
                playByFlashlightButton.IsVisible = false;
            }

            UseBigMorseKeyboard = ShouldUseBigKeyboard();
            OnPropertyChanged(nameof(UseBigMorseKeyboard));

            // Adds the toolbar item and defers wiring of the menu's inner view until that view is
            // loaded.
            InitThreeDotsMenu();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            Logger.SetPage(nameof(TranslationPage));

            // Removing before adding keeps a single subscription when the page appears repeatedly;
            // OnDisappearing removes them again.
            SizeChanged -= WindowSizeChanged;
            SizeChanged += WindowSizeChanged;
            Application.Current.RequestedThemeChanged -= RequestedThemeChanged;
            Application.Current.RequestedThemeChanged += RequestedThemeChanged;
            // The theme may have changed while the page was hidden, so the highlight color is
            // refreshed on every appearance.
            UpdateHighlightTextColor();

            // Settings are read afresh each time so changes made while the page was hidden take
            // effect here.
            var settingsRepository = new SettingsRepository();

            var applicationSettings = new ApplicationSettings(settingsRepository);
            viewModel.MorseCodeVersion = MorseCodeVersionHelper.GetMorseCodeVersionFromSettings(applicationSettings);
            viewModel.QCodesVersion = MorseCodeVersionHelper.GetQCodesVersionFromSettings(applicationSettings);

            // The remaining steps run only after the Morse codes have loaded; since the method is
            // async void, the caller of OnAppearing does not wait for them.
            await viewModel.EnsureMorseCodesAreLoaded();
            viewModel.UpdateSeparatorsSettings();
            viewModel.QCodesTranslationEnabled = applicationSettings.TranslateQCodes;

            morseKeyboard.SwitchDothAndDashButtons = applicationSettings.SwitchDotAndDashButtonsPosition;
            bigMorseKeyboard.SwitchDothAndDashButtons = applicationSettings.SwitchDotAndDashButtonsPosition;

            // Runs after codes, versions and separators are set, so shared text is handled with
            // the current settings.
            TryReceiveTextSharedForTranslation();

            applicationSettings.CurrentApplicationSection = CurrentApplicationSection.Translate;
            morseKeyboard.CharsSeparator = applicationSettings.LettersSeparator;
            morseKeyboard.WordsSeparator = applicationSettings.WordsSeparator;

            bigMorseKeyboard.CharsSeparator = applicationSettings.LettersSeparator;
            bigMorseKeyboard.WordsSeparator = applicationSettings.WordsSeparator;

            viewModel.PropertyChanged -= ViewModelPropertyChanged;
            viewModel.PropertyChanged += ViewModelPropertyChanged;

            // The window may have been resized while the page was hidden.
            if (UseBigMorseKeyboard != ShouldUseBigKeyboard())
            {
                UseBigMorseKeyboard = ShouldUseBigKeyboard();
                OnPropertyChanged(nameof(UseBigMorseKeyboard));
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            SizeChanged -= WindowSizeChanged;
            Application.Current.RequestedThemeChanged -= RequestedThemeChanged;
            viewModel.PropertyChanged -= ViewModelPropertyChanged;

            // Pausing if the play was in progress.
            if (viewModel != null && viewModel.CanPausePlaying)
            {
                // When true, the pause command is skipped.
                var pauseAfterRequestingPermission = false;

                if (viewModel.LastPlayerOutput == TranslationViewModel.PlayerOutputType.Flashlight)
                {
                    // On Android we can't turn off the flashlight if a required permission is denied.
                    // Therefore we need to check if the permisson was denied and if so, not to invoke the PausePlayingCommand.
                    var status = await Permissions.CheckStatusAsync<Permissions.Flashlight>().ConfigureAwait(false);
                    if (status != PermissionStatus.Granted)
                    {
                        pauseAfterRequestingPermission = true;
                    }
                }

                if (!pauseAfterRequestingPermission)
                {
                    // Only reached when the flashlight permission is granted or the output is not
                    // the flashlight.
                    viewModel.PausePlayingCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Consumes pending shared text once: it is translated and then cleared so a later
        /// appearance does not translate it again.
        /// </summary>
        public void TryReceiveTextSharedForTranslation()
        {
            if (TextForTranslationFromAnotherApp.HasTextForTranslation)
            {
                TranslateTextReceivedFromAnotherApp(TextForTranslationFromAnotherApp.Text);
                TextForTranslationFromAnotherApp.ClearTextAsTranslated();
            }
        }

        private void InitThreeDotsMenu()
        {
            // Runs when the menu's view is loaded: the inner view gets the page, the close
            // callback and the view model, and is sized for the current tier.
            OptionsMenu.ActionAfterViewIsLoaded = () =>
            {
                OptionsMenu.InnerView.Page = this;
                OptionsMenu.InnerView.CloseMenuRequested = CloseMenuAsync;
                OptionsMenu.InnerView.BindingContext = viewModel;
                UpdateTreeDotsMenuSize();
            };

            // On Windows the label carries a vertical ellipsis and no icon; other platforms show
            // the icon image.
            ToolbarItems.Add(new ToolbarItem
            {
                Text = PlatformHelper.IsWindows ? Strings.OtherFunctionsMenu + "   ⋮" : Strings.OtherFunctionsMenu,
                IconImageSource = PlatformHelper.IsWindows ? null : new FileImageSource { File = "baseline_more_vert_24" },
                Order = ToolbarItemOrder.Primary,
                Command = new Command(async () =>
                {
                    // The same toolbar item both opens and closes the menu depending on the flag.
                    if (!threeDotsMenuOpened)
                    {
                        await OpenMenuAsync();
                    }
                    else
                    {
                        await CloseMenuAsync();
                    }
                })
            });
        }

        private async Task OpenMenuAsync()
        {
            // The flag is set first, so a second toolbar tap during the fade-in closes the menu.
            threeDotsMenuOpened = true;

            OptionsMenu.IsVisible = true;
            OptionsMenuOverlay.IsVisible = true;

            // Opacity is reset to zero so the overlay fades in from transparent to half opacity
            // over 250 ms.
            OptionsMenuOverlay.Opacity = 0.0;
            await OptionsMenuOverlay.FadeTo(0.5, 250);

            var tapGesture = new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await CloseMenuAsync();
                })
            };
            // Tapping the dimmed overlay closes the menu; CloseMenuAsync clears the recognizers so
            // they do not pile up across openings.
            OptionsMenuOverlay.GestureRecognizers.Add(tapGesture);
        }

        private async Task CloseMenuAsync()
        {
            threeDotsMenuOpened = false;

            // The menu disappears at once, while the overlay fades out before being hidden.
            OptionsMenu.IsVisible = false;

            await OptionsMenuOverlay.FadeTo(0.0, 250);
            OptionsMenuOverlay.IsVisible = false;
            OptionsMenuOverlay.GestureRecognizers.Clear();
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(viewModel.IsTextVisible)
                || e.PropertyName == nameof(viewModel.IsTranslationVisible))
            {
                // Showing or hiding the text or translation changes the layout, so the menu is
                // laid out again to keep its position.
                OptionsMenu.ForceLayout();
            }
        }

        private void WindowSizeChanged(object sender, EventArgs e)
        {
            double width = Width;
            double height = Height;

            // Width and height are not yet valid before the first layout pass, so the event is
            // ignored until both are positive.
            if (width <= 0 || height <= 0)
            {
                return;
            }

            var newSetting = ShouldUseBigKeyboard();

            if (UseBigMorseKeyboard != newSetting)
            {
                UseBigMorseKeyboard = newSetting;
                OnPropertyChanged(nameof(UseBigMorseKeyboard));
            }

            // Button size tiers and big keyboard resizing apply only on Android.
            if (PlatformHelper.IsAndroid)
            {
                bigMorseKeyboard.UpdateButtonsByWindowSize(width, height);
                SetButtonsSizeAccordingToScreen(width, height, null);
            }
        }

        /// <summary>
        /// Applies a fixed tier regardless of the window size; the tier is still only applied when
        /// it differs from the last one.
        /// </summary>
        private void ForceBigButtons()
        {
            SetButtonsSizeAccordingToScreen(Width, Height, TranslatorButtonsSize.Big);
        }

        private void ForceMediumButtons()
        {
            SetButtonsSizeAccordingToScreen(Width, Height, TranslatorButtonsSize.Medium);
        }

        private void ForceMediumNarrowButtons()
        {
            SetButtonsSizeAccordingToScreen(Width, Height, TranslatorButtonsSize.MediumNarrow);
        }

        private void ForceSmallButtons()
        {
            SetButtonsSizeAccordingToScreen(Width, Height, TranslatorButtonsSize.Small);
        }

        /// <summary>
        /// Shows the page size rounded down and the tier the size would select.
        /// </summary>
        private void ShowScreenSize()
        {
            var size = GetButtonsSizeAccordingToScreen(Width, Height);
            var text = $"Width: {Math.Floor(Width)}, Height: {Math.Floor(Height)}, Screen size: {size}";
            DisplayAlert("Screen size", text, "OK");
        }

        /// <summary>
        /// Maps a tier to one of four values; any tier other than Big, Medium or MediumNarrow gets
        /// the small value.
        /// </summary>
        private int GetValueForButtonsSize(TranslatorButtonsSize size, int valueForSmall, int valueForNarrowMedium, int valueForMedium, int valueForBig)
        {
            if (size == TranslatorButtonsSize.Big)
            {
                return valueForBig;
            }
            else if (size == TranslatorButtonsSize.Medium)
            {
                return valueForMedium;
            }
            else if (size == TranslatorButtonsSize.MediumNarrow)
            {
                return valueForNarrowMedium;
            }
            else // Small.
            {
                return valueForSmall;
            }
        }

        /// <summary>
        /// Widths give MediumNarrow the small value: a MediumNarrow tier with 60, 64, 96 yields 60.
        /// </summary>
        private int GetWidthValueForButtonsSize(TranslatorButtonsSize size, int valueForSmall, int valueForMedium, int valueForBig)
        {
            return GetValueForButtonsSize(size, valueForSmall, valueForSmall, valueForMedium, valueForBig);
        }

        /// <summary>
        /// Toolbar heights also treat MediumNarrow as small.
        /// </summary>
        private int GetHeightValueForToolbarButtonsSize(TranslatorButtonsSize size, int valueForSmall, int valueForMedium, int valueForBig)
        {
            return GetValueForButtonsSize(size, valueForSmall, valueForSmall, valueForMedium, valueForBig);
        }

        /// <summary>
        /// Unlike widths, normal heights treat MediumNarrow as medium: with 48, 58, 64 it yields
        /// 58.
        /// </summary>
        private int GetHeightValueForNormalButtonsSize(TranslatorButtonsSize size, int valueForSmall, int valueForMedium, int valueForBig)
        {
            return GetValueForButtonsSize(size, valueForSmall, valueForMedium, valueForMedium, valueForBig);
        }

        /// <summary>
        /// Big needs width at least 730 and height at least 310; Medium needs width at least 410
        /// and height at least 280; MediumNarrow needs only height at least 280; anything lower is
        /// Small. For example 800 by 300 fails Big on height and gives Medium, while 360 by 640
        /// gives MediumNarrow.
        /// </summary>
        private TranslatorButtonsSize GetButtonsSizeAccordingToScreen(double width, double height)
        {
            var widthATLeastForNarrowButtons = width >= 410;
            var widthATLeastForMediumButtons = width >= 730;
            var heightAtLeastForNarrowButtons = height >= 280;
            var heightAtLeastForMediumButtons = height >= 310;

            if (widthATLeastForNarrowButtons && heightAtLeastForNarrowButtons && widthATLeastForMediumButtons && heightAtLeastForMediumButtons)
            {
                return TranslatorButtonsSize.Big;
            }
            else if (widthATLeastForNarrowButtons && heightAtLeastForNarrowButtons)
            {
                return TranslatorButtonsSize.Medium;
            }
            else if (heightAtLeastForNarrowButtons)
            {
                return TranslatorButtonsSize.MediumNarrow;
            }
            else
            {
                return TranslatorButtonsSize.Small;
            }

        }

        private void SetButtonsSizeAccordingToScreen(double width, double height, TranslatorButtonsSize? forcedButtonsSize)
        {
            TranslatorButtonsSize buttonsSize;

            // A forced tier overrides the one computed from the window size.
            if (forcedButtonsSize != null)
            {
                buttonsSize = forcedButtonsSize.Value;
            }
            else
            {
                buttonsSize = GetButtonsSizeAccordingToScreen(width, height);
            }

            if (buttonsSizeLastValue != buttonsSize)
            {
                buttonsSizeLastValue = buttonsSize;

                // Sizes of first 3 row buttons + 4px (footer height).
                var toolbarButtonsHeight = GetHeightValueForToolbarButtonsSize(buttonsSize, 48, 58, 64); // Small, medium or big.
                var normalButtonsHeight = GetHeightValueForNormalButtonsSize(buttonsSize, 48, 58, 64); // Small, medium or big.

                // Size of the translation switch button, its shaddow and the panel above it.
                var switchTranslationDirectionButtonSize = GetHeightValueForToolbarButtonsSize(buttonsSize, 42, 52, 64); // Small, medium or big.
                // For Medium the button is 52, its shadow 56 and the panel above it 42.
                var switchTranslationDirectionButtonShaddowSize = switchTranslationDirectionButtonSize + 4;
                var switchTranslationDirectionButtonPanelSize = switchTranslationDirectionButtonSize - 10;

                // MediumNarrow falls back to the small width of 60.
                var buttonsWidth = GetWidthValueForButtonsSize(buttonsSize, 60, 64, 96); // Touchable area widths. Small, medium or big.

                SetButtonsSize(buttonsWidth, toolbarButtonsHeight, normalButtonsHeight, switchTranslationDirectionButtonPanelSize, switchTranslationDirectionButtonSize, switchTranslationDirectionButtonShaddowSize);
                // The menu item height depends on the tier, so the menu is resized whenever the
                // tier changes.
                UpdateTreeDotsMenuSize();
            }
        }

        /// <summary>
        /// Item heights are 42, 52 and 64; MediumNarrow uses the medium 52.
        /// </summary>
        private int GetThreeDotsMenuItemHeight(TranslatorButtonsSize size)
        {
            return GetHeightValueForNormalButtonsSize(size, 42, 52, 64); // Small, medium and big.
        }

        /// <summary>
        /// Bounds for the menu inside the page's absolute layout, derived from the menu item height
        /// of the last applied tier.
        /// </summary>
        public Rectangle ThreeDotsMenuLayoutBonds => TranslatorOptionsMenu.GetLayoutBoundsForAbsoluteLayout(GetThreeDotsMenuItemHeight(buttonsSizeLastValue));

        private void UpdateTreeDotsMenuSize()
        {
            var newButtonsHeight = GetThreeDotsMenuItemHeight(buttonsSizeLastValue);
            // The inner view may not be loaded yet, in which case only the layout bounds are
            // updated; ActionAfterViewIsLoaded calls this again once it is.
            OptionsMenu.InnerView?.SetButtonsHeight(newButtonsHeight);
            AbsoluteLayout.SetLayoutBounds(OptionsMenu, ThreeDotsMenuLayoutBonds);
        }

        private void SetButtonsSize(int buttonsWidth, int toolbarButtonsHeight, int normalButtonsHeight, int switchButtonPanelSize, int switchButtonSize, int switchButtonShaddowSize)
        {
            // 1. Footer.
            var foterHeight = toolbarButtonsHeight + 4;
            // Row 1 holds the footer and row 2 the switch button panel; the footer is 4 taller
            // than the toolbar buttons, so a Big tier gives 68.
            mainGrid.RowDefinitions[1].Height = new GridLength(foterHeight);
            lowerToolbarStackLayout.HeightRequest = foterHeight;

            // 2. Switch translation direction button panel.
            mainGrid.RowDefinitions[2].Height = new GridLength(switchButtonPanelSize);

            // 3. Switch tranlation direction buttons.
            switchTranslationDirectionButton.WidthRequest = switchButtonSize;
            switchTranslationDirectionButton.HeightRequest = switchButtonSize;
            // Integer division gives half the size, for example 52 becomes 26.
            switchTranslationDirectionButton.CornerRadius = switchButtonSize / 2;   // Smaller corners then default.

            // 4. Switch translation direction buttons shaddow.
            switchTranslationDirectionButtonShaddow.WidthRequest = switchButtonShaddowSize;
            switchTranslationDirectionButtonShaddow.HeightRequest = switchButtonShaddowSize;
            // The shadow radius follows the larger shadow size, for example 56 becomes 28.
            switchTranslationDirectionButtonShaddow.CornerRadius = switchButtonShaddowSize / 2;

            // First row.
            buttonOpenFile.WidthRequest = buttonsWidth;
            buttonClipboard.WidthRequest = buttonsWidth;
            buttonDelete.WidthRequest = buttonsWidth;

            // Second row (sent and received text toolbars).
            buttonSaveFile.WidthRequest = buttonsWidth;
            buttonCopy.WidthRequest = buttonsWidth;
            buttonShare.WidthRequest = buttonsWidth;

            // Third row (translation buttons).
            playBySoundButton.WidthRequest = buttonsWidth;
            playByVibrationButton.WidthRequest = buttonsWidth;
            playByFlashlightButton.WidthRequest = buttonsWidth;

            // Fourth row (player buttons).
            buttonPause.WidthRequest = buttonsWidth;
            buttonPlay.WidthRequest = buttonsWidth;
            buttonStop.WidthRequest = buttonsWidth;
            buttonPrevious.WidthRequest = buttonsWidth;
            buttonNext.WidthRequest = buttonsWidth;
            buttonAutoRepeat.WidthRequest = buttonsWidth;

            // Morse keyboard.
            showOriginalText.HeightRequest = normalButtonsHeight;
            showTranslationButton.HeightRequest = normalButtonsHeight;
            // Only the normal keyboard is sized here; the big keyboard is sized from the window in
            // WindowSizeChanged.
            morseKeyboard.SetButtonsWidth(buttonsWidth);
        }

        /// <summary>
        /// Returns, whether morse keyboard should be shown bigger.
        /// </summary>
        private bool ShouldUseBigKeyboard()
        {
            // The checks run in order: devices other than phones and tablets never use it, and a
            // known height below MaxHeight rules it out before width is considered.
            const int MinWidth = 500;               // So that two rows could be shown even in portrait.
            const int MinHeight = 390;              // So that more space could be used for showing text and translation.

            const int MaxHeight = 346;              // To use more space for keyboard, if the screen is too narrow.

            if (!PlatformHelper.IsPhoneOrTablet)
            {
                return false;
            }

            // A window dimension of zero or less is treated as unknown and skips its check.
            if (PlatformHelper.WindowHeight > 0.0 && PlatformHelper.WindowHeight < MaxHeight)
            {
                return false;
            }

            // A known width below 500 selects the big keyboard, for example a 400 by 800 portrait
            // window.
            if (PlatformHelper.WindowWidth > 0.0 && PlatformHelper.WindowWidth < MinWidth)
            {
                return true;
            }

            // Otherwise a known height above 390 is needed: 800 by 400 gives true, 800 by 360
            // gives false, and with both dimensions unknown the result is false.
            return PlatformHelper.WindowHeight > 0.0 && PlatformHelper.WindowHeight > MinHeight;
        }

        private void MorseKeyboard_CharacterInserted(object sender, CharacterInsertedEventArgs e)
        {
            // The editor's insert delegate may not be set yet, in which case the key press is
            // ignored.
            if (textToTranslate.AddTextToCursorPosition != null)
            {
                textToTranslate.AddTextToCursorPosition(e.Character);
            }
        }

        private void MorseKeyboard_CharacterDeleted(object sender, EventArgs e)
        {
            // The delete delegate may likewise be unset, and the press is then ignored.
            if (textToTranslate.DeleteCharFromCursorPosition != null)
            {
                textToTranslate.DeleteCharFromCursorPosition();
            }
        }

        private void RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            UpdateHighlightTextColor();
        }

        private void UpdateHighlightTextColor()
        {
            var lightColor = PlatformHelper.GetColorFromResources("PrimaryColorLight");
            var darkColor = PlatformHelper.GetColorFromResources("PrimaryColorDark");
            // The view model uses this color to highlight the text being played, so it follows the
            // current theme.
            var newColor = PlatformHelper.IsDarkTheme ? darkColor : lightColor;
            viewModel.PlayedTextColor = newColor;
        }

        private void TranslateTextReceivedFromAnotherApp(string text)
        {
            // Null or empty shared text leaves the current text untouched.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // Text longer than 10,000 characters is cut to its first 10,000 and a warning is
            // logged.
            if (text.Length > 10_000)
            {
                Logger.LogWarning($"Text shared from another app for translation is too long ({text.Length}). It has been truncated.");
                text = text.Substring(0, 10_000);
            }

            // The direction is switched before the text is assigned, so the text is entered for
            // the detected direction.
            viewModel.AutodetectAndSwitchTranslationDirection(text);

            if (viewModel.TranslationDirection == TranslationViewModel.Direction.FromMorse)
            {
                // Text detected as Morse is passed through the converter's ConvertBack and the
                // wrong-separator warning is enabled again before the text is used.
                var converter = new PeriodsToDotsConverter();
                text = converter.ConvertBack(text);
                viewModel.EnableAgainShowingWarningWhenWrongSeparatorIsUsed();
            }

            viewModel.Text = text;
        }
    }
}
