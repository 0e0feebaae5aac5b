/*
 * Presents a menu of translator options as a StackLayout, exposing commands that forward the
 * user's choice to commands on the TranslationViewModel held in BindingContext.
 * ExecuteAnotherCommandAndCloseMenuCommand runs a passed command and then asks the host to close
 * the menu through CloseMenuRequested. The cipher and random-text commands show action sheets on
 * Page and map the tapped text back to a view-model command, so Page must be set before they run.
 * The static helpers turn one button height into the menu's total height and its AbsoluteLayout
 * bounds.
 */
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Translating
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TranslatorOptionsMenu : StackLayout
    {
        /// <summary>
        /// GetMenuHeight multiplies the button height by this count, so the computed size assumes
        /// exactly this many button rows.
        /// </summary>
        public const int NumberOfButtons = 5;
        public const double MenuWidth = 250d;
        public const int DefaultMenuButtonHeight = 42;

        /// <summary>
        /// Evaluated on every access, so the commands act on whatever view model is bound when they
        /// run, not when they were created.
        /// </summary>
        private TranslationViewModel ViewModel => BindingContext as TranslationViewModel;

        /// <summary>
        /// Defaults to an already completed task, so awaiting it does nothing when no host has
        /// assigned a handler.
        /// </summary>
        public Func<Task> CloseMenuRequested { get; set; } = () => Task.CompletedTask;
        public Page Page { get; set; }
        public ICommand ExecuteAnotherCommandAndCloseMenuCommand { get; set; }
        public ICommand SelectCipherCommand { get; set; }
        public ICommand SelectRandomTextMethodCommand { get; set; }

        /// <summary>
        /// Starts equal to the default, so a first SetButtonsHeight call with 42 changes nothing.
        /// </summary>
        private int currentButtonsHeight = DefaultMenuButtonHeight;

        public TranslatorOptionsMenu()
        {
            // Commands are created before InitializeComponent so the loaded XAML finds them set;
            // these properties raise no change notification, so values assigned afterwards would
            // not reach bindings made earlier.
            InitThreeDotsMenuCommands();

            InitializeComponent();
        }

        private void InitThreeDotsMenuCommands()
        {
            // The command parameter is itself the command to run; it is executed with a null
            // parameter and then the menu is closed, and a null parameter just closes the menu.
            ExecuteAnotherCommandAndCloseMenuCommand = new Command<ICommand>(async (anotherCommand) =>
            {
                anotherCommand?.Execute(null);
                await CloseMenuRequested();
            });

            SelectCipherCommand = new Command(async () =>
            {
                // The returned value is the tapped button's text, the cancel text or null, so the
                // comparisons below use the same localized strings and a cancel matches none of
                // them.
                var result = await Page.DisplayActionSheet(Strings.SimpleCiphers,
                                                           Strings.Cancel,
                                                           null,
                                                           Strings.SwapDotsAndDashes,
                                                           Strings.ReverseMorseCodes,
                                                           Strings.EncryptText,
                                                           Strings.DecryptText);

                ICommand command = null;

                if (result == Strings.SwapDotsAndDashes)
                {
                    command = ViewModel.SwapDotsAndDashesCommand;
                }
                else if (result == Strings.ReverseMorseCodes)
                {
                    command = ViewModel.ReverseMorseCodesCommand;
                }
                else if (result == Strings.EncryptText)
                {
                    command = ViewModel.AskForPasswordAndEncryptCommand;
                }
                else if (result == Strings.DecryptText)
                {
                    command = ViewModel.AskForPasswordAndDecryptCommand;
                }

                // Nothing runs when the sheet is cancelled, and this command never requests the
                // menu to close.
                command?.Execute(null);
            });

            SelectRandomTextMethodCommand = new AsyncCommand(async () =>
            {
                var languageSelectorService = new LanguageSelectorService();
                // Only the language code is used: cs, sk, de and fr add their own word list before
                // English, and any other code falls to the English-only sheet.
                var langCode = languageSelectorService.GetCurrentLanguage(true).Code;
                var cs = langCode == "cs";
                var sk = langCode == "sk";
                var de = langCode == "de";
                var fr = langCode == "fr";

                string result;

                if (cs)
                {
                    result = await Page.DisplayActionSheet(Strings.CreateRandomTextFrom,
                                                           Strings.Cancel,
                                                           null,
                                                           Strings.CommonCzechWords,
                                                           Strings.CommonEnglishWords,
                                                           Strings.RandomCharactersAll,
                                                           Strings.RandomCharactersOnlyInLearning);
                }
                else if (sk)
                {
                    result = await Page.DisplayActionSheet(Strings.CreateRandomTextFrom,
                                                           Strings.Cancel,
                                                           null,
                                                           Strings.CommonSlovakWords,
                                                           Strings.CommonEnglishWords,
                                                           Strings.RandomCharactersAll,
                                                           Strings.RandomCharactersOnlyInLearning);
                }
                else if (de)
                {
                    result = await Page.DisplayActionSheet(Strings.CreateRandomTextFrom,
                                                           Strings.Cancel,
                                                           null,
                                                           Strings.CommonGermanWords,
                                                           Strings.CommonEnglishWords,
                                                           Strings.RandomCharactersAll,
                                                           Strings.RandomCharactersOnlyInLearning);
                }
                else if (fr)
                {
                    result = await Page.DisplayActionSheet(Strings.CreateRandomTextFrom,
                                                           Strings.Cancel,
                                                           null,
                                                           Strings.CommonFrenchWords,
                                                           Strings.CommonEnglishWords,
                                                           Strings.RandomCharactersAll,
                                                           Strings.RandomCharactersOnlyInLearning);
                }
                else //English as default
                {
                    // Three choices instead of four, since English words already stand for the
                    // native list here.
                    result = await Page.DisplayActionSheet(Strings.CreateRandomTextFrom,
                                                           Strings.Cancel,
                                                           null,
                                                           Strings.CommonEnglishWords,
                                                           Strings.RandomCharactersAll,
                                                           Strings.RandomCharactersOnlyInLearning);
                }

                // Every chosen command receives this flag as its parameter; only the
                // learning-characters option sets it to true.
                bool onlyLearningChars = false;

                ICommand command = null;

                if (result == Strings.CommonCzechWords)
                {
                    command = ViewModel.GenerateRandomCzechWordsCommand;
                }
                else if (result == Strings.CommonEnglishWords)
                {
                    command = ViewModel.GenerateRandomEnglishWordsCommand;
                }
                else if (result == Strings.CommonSlovakWords)
                {
                    command = ViewModel.GenerateRandomSlovakWordsCommand;
                }
                else if (result == Strings.CommonGermanWords)
                {
                    command = ViewModel.GenerateRandomGermanWordsCommand;
                }
                else if (result == Strings.CommonFrenchWords)
                {
                    command = ViewModel.GenerateRandomFrenchWordsCommand;
                }
                else if (result == Strings.RandomCharactersAll)
                {
                    command = ViewModel.GenerateRandomTextCommand;
                }
                else if (result == Strings.RandomCharactersOnlyInLearning)
                {
                    // Both random-character options share GenerateRandomTextCommand and differ
                    // only in the true flag set here.
                    command = ViewModel.GenerateRandomTextCommand;
                    onlyLearningChars = true;
                }

                // A null result or an unmatched text leaves command null, so nothing runs; the
                // word-list commands also receive the false flag.
                command?.Execute(onlyLearningChars);
            });
        }

        /// <summary>
        /// Gets height of each button in the menu
        /// </summary>
        public int GetButtonsHeight()
        {
            return currentButtonsHeight;
        }

        /// <summary>
        /// Sets height of each button in the menu
        /// </summary>
        public void SetButtonsHeight(int buttonsHeight)
        {
            // Skips the walk over the children when the height is unchanged.
            if (currentButtonsHeight == buttonsHeight)
                return;

            foreach (var child in Children)
            {
                // Only MenuButton children are resized; any other child keeps its own height.
                if (child is MenuButton button)
                    button.HeightRequest = buttonsHeight;
            }

            // Stored after the loop so GetButtonsHeight reports the height now applied to the
            // buttons.
            currentButtonsHeight = buttonsHeight;
        }

        /// <summary>
        /// Gets height of the whole menu
        /// </summary>
        public static double GetMenuHeight(double buttonHeight)
        {
            // Android adds 6 units to the stacked buttons, e.g. 42 * 5 = 210 becomes 216 on
            // Android and stays 210 elsewhere.
            if (PlatformHelper.IsAndroid)
                return buttonHeight * NumberOfButtons + 6;
            return buttonHeight * NumberOfButtons;
        }

        /// <summary>
        /// Gets layout bounds of our layout in the AbsoluteLayout
        /// </summary>
        public static Rectangle GetLayoutBoundsForAbsoluteLayout(double buttonHeight)
        {
            // Width is the fixed MenuWidth and height comes from GetMenuHeight, e.g. 250 by 210
            // for 42-unit buttons off Android; where 1,0 places the menu depends on the
            // AbsoluteLayout flags applied to it.
            return new Rectangle(1, 0, MenuWidth, GetMenuHeight(buttonHeight));
        }
    }
}
