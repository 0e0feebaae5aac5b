/*
 * Shows a searchable grid of Morse codes, backed by a view model built from freshly created
 * settings and a toast service. On each appearance the page reloads the selected code version and
 * waits for the codes to load. It then recomputes the grid columns and copies the separator and
 * dot/dash swap settings into both keyboards. Finally it adds or removes the info button depending
 * on whether any help text exists. Resizing recalculates the column count from a minimum column
 * width that grows when mnemonics are shown, and search text changes drive the view model's search
 * command.
 */
using System;
using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.Services.Settings;
using MorseCode.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MorseCode.Views
{
    public partial class MorseCodesListPage : ContentPage
    {
        public MorseCodesListViewModel ViewModel { get; set; }
        ToolbarItem infoToolbarItem;

        public bool ShowBigMorseKeyboard { get => PlatformHelper.IsPhoneOrTablet; }
        public bool ShowSmallMorseKeyboard { get => !ShowBigMorseKeyboard; }

        /// <summary>
        /// A 0.7 star width shows the mnemonics column, while a zero width collapses it.
        /// </summary>
        public GridLength LastColumnWidth { get => HasMnemonics ? LastColumnLengthWithMnemonics : LastColumnLengthWithoutMnemonics; }
        /// <summary>
        /// This also yields true when the view model or its version is null, because null differs
        /// from MnemonicType.None.
        /// </summary>
        public bool HasMnemonics { get => ViewModel?.MorseCodeVersion?.MnemonicType != MnemonicType.None; }

        GridLength LastColumnLengthWithMnemonics = new GridLength(0.7, GridUnitType.Star);
        GridLength LastColumnLengthWithoutMnemonics = new GridLength(0);

        public MorseCodesListPage()
        {
            Logger.SetPage(nameof(MorseCodesListPage));

            var applicationSettings = new ApplicationSettings(new SettingsRepository());
            var toast = DependencyService.Get<IToast>();
            ViewModel = new MorseCodesListViewModel(applicationSettings, toast);

            // The binding context is set before InitializeComponent, so XAML bindings resolve
            // against the view model from the start.
            BindingContext = ViewModel;
            InitializeComponent();
            CodesList.ItemTemplate = new DataTemplate(CreateMorseCodeItemView);
            infoToolbarItem = CreateInfoToolbarItem();
            if (ShowBigMorseKeyboard)
                searchBarGrid.ColumnDefinitions[1].Width = 0;
            SizeChanged += WindowSizeChanged;
        }

        protected override async void OnAppearing()
        {
            Logger.SetPage(nameof(MorseCodesListPage));

            base.OnAppearing();

            // The version is read again on every appearance, so a changed setting takes effect
            // before the codes are loaded.
            ViewModel.MorseCodeVersion = MorseCodeVersionHelper.GetMorseCodeVersionFromSettings();

            await ViewModel.EnsureMorseCodesAreLoaded();
            // The column count depends on HasMnemonics, which depends on the version just loaded,
            // so the layout is recomputed here.
            WindowSizeChanged(this, EventArgs.Empty);

            var applicationSettings = new ApplicationSettings(new SettingsRepository());
            applicationSettings.CurrentApplicationSection = CurrentApplicationSection.CodesList;
            smallMorseKeyboard.CharsSeparator = applicationSettings.LettersSeparator;
            smallMorseKeyboard.WordsSeparator = applicationSettings.WordsSeparator;
            bigMorseKeyboard.CharsSeparator = applicationSettings.LettersSeparator;
            bigMorseKeyboard.WordsSeparator = applicationSettings.WordsSeparator;
            ViewModel.UpdateSoundSettings();
            ViewModel.UpdateSeparatorsSettings();
            smallMorseKeyboard.SwitchDothAndDashButtons = applicationSettings.SwitchDotAndDashButtonsPosition;
            bigMorseKeyboard.SwitchDothAndDashButtons = applicationSettings.SwitchDotAndDashButtonsPosition;

            // The Contains checks keep the info button from being added twice or removed when it
            // is absent.
            bool hasInfoToDisplay = !string.IsNullOrEmpty(GetHelpTextForCodesList());
            if (hasInfoToDisplay && !ToolbarItems.Contains(infoToolbarItem))
                ToolbarItems.Add(infoToolbarItem);
            if (!hasInfoToDisplay && ToolbarItems.Contains(infoToolbarItem))
                ToolbarItems.Remove(infoToolbarItem);
        }

        protected override void OnDisappearing()
        {
            ViewModel?.OnPageDisappearing();

            base.OnDisappearing();
        }

        private ToolbarItem CreateInfoToolbarItem()
        {
            ImageSource imgSrc;

            if (PlatformHelper.IsWindows)
            {
                // On Windows the icon comes from a font glyph, and on other platforms from an
                // image file.
                imgSrc = new FontImageSource() { Glyph = "\uE946", FontFamily = "Segoe MDL2 Assets" };
            }
            else
            {
                imgSrc = new FileImageSource() { File = "baseline_info_24" };
            }

            var item = new ToolbarItem();
            item.IconImageSource = imgSrc;
            item.Order = ToolbarItemOrder.Primary;
            item.Command = new Command(() => { ShowHelpTextForCodesList(); });

            AutomationProperties.SetName(item, MorseCode.Resources.Strings.MnemonicTitle);
            return item;
        }

        private void WindowSizeChanged(object sender, EventArgs e)
        {
            bigMorseKeyboard.UpdateButtonsByWindowSize(Width, Height);

            int columnsCount = GetRequiredColumsCount();
            // The layout is only replaced when the span actually changes, which avoids needless
            // relayouts on every resize.
            if (CodesList.ItemsLayout is GridItemsLayout gridItemsLayout && gridItemsLayout.Span == columnsCount)
                return;
            CodesList.ItemsLayout = new GridItemsLayout(columnsCount, ItemsLayoutOrientation.Vertical);
        }

        private int GetRequiredColumsCount()
        {
            bool hasMnemonics = HasMnemonics;
            double minColumnWidth = 180.0;
            if (hasMnemonics)
                minColumnWidth += 120;

            // For example, a width of 700 with mnemonics gives floor(700 / 300) = 2 columns, and
            // without them floor(700 / 180) = 3. Any width below the minimum, including a negative
            // width, floors to 0 or less and is clamped to 1.
            int columnsCount = (int)Math.Floor(Width / minColumnWidth);
            if (columnsCount < 1)
                columnsCount = 1;

            return columnsCount;
        }

        private void SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            string searchText = ((SearchBar)sender).Text;

            // Search only runs when the command accepts the current text.
            if (ViewModel.SearchCommand.CanExecute(searchText))
                ViewModel.SearchCommand.Execute(searchText);
        }

        private void MorseKeyboard_CharacterInserted(object sender, CharacterInsertedEventArgs e)
        {
            // The search bar's insert and delete delegates may be unset, so each is checked before
            // it is called.
            if (searchBar.AddTextToCursorPosition != null)
                searchBar.AddTextToCursorPosition(e.Character);
        }

        private void MorseKeyboard_CharacterDeleted(object sender, EventArgs e)
        {
            if (searchBar.DeleteCharFromCursorPosition != null)
                searchBar.DeleteCharFromCursorPosition();
        }

        private void ShowHelpTextForCodesList()
        {
            string title = GetHelpTextForCodesListTitle();
            string helpText = GetHelpTextForCodesList();
            // No alert appears when there is no help text, and the alert is not awaited.
            if (!string.IsNullOrEmpty(helpText))
                DisplayAlert(title, helpText, Strings.OK);
        }

        private string GetHelpTextForCodesList()
        {
            // This may be null when the view model gives no help, and AddNewParagraph then starts
            // the text with the first added paragraph.
            string helpText = ViewModel?.GetHelpText();

            // Add message for official / unofficial codes
            if (ViewModel != null && PlatformHelper.IsWindows)
            {
                if (ViewModel.UnfilteredCodesListHasUnofficialCodes)
                    helpText = AddNewParagraph(helpText, Strings.CodesAtListEndAreUnofficial);
                if (ViewModel.UnfilteredCodesListHasAmbiguousCodes)
                    helpText = AddNewParagraph(helpText, Strings.SomeCodesAreAmbiguous);
            }

            return helpText;
        }

        private string GetHelpTextForCodesListTitle()
        {
            // The title switches to the general codes title on Windows once an unofficial or
            // ambiguous codes paragraph applies, and otherwise stays the mnemonic title.
            bool onlyMnemonicsMessage = true;

            // Add message for official / unofficial codes
            if (ViewModel != null && PlatformHelper.IsWindows)
            {
                if (ViewModel.UnfilteredCodesListHasUnofficialCodes)
                    onlyMnemonicsMessage = false;
                if (ViewModel.UnfilteredCodesListHasAmbiguousCodes)
                    onlyMnemonicsMessage = false;
            }

            if (!onlyMnemonicsMessage)
                return Strings.MorseCodes;

            return Strings.MnemonicTitle;
        }

        private string AddNewParagraph(string originalString, string newParagraph)
        {
            // For example, a null original with "B" returns "B", while "A" with "B" returns "A", a
            // blank line, then "B".
            if (string.IsNullOrEmpty(originalString))
                return newParagraph;

            return originalString + Environment.NewLine + Environment.NewLine + newParagraph;
        }

        private async void SwipedToAnotherTab(object sender, EventArgs e)
        {
            #region On UWP we don't use Shell
            // Windows returns early; other platforms navigate to the qCodesList route through
            // Shell.
            if (PlatformHelper.IsWindows)
                return;
            #endregion

            await Shell.Current.GoToAsync("//qCodesList");
        }
    }
}
