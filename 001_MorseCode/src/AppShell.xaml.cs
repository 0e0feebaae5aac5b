/*
 * Picks the Shell page shown at startup and sets up the flyout and navigation routes. The
 * constructor loads the XAML, gives the flyout a header template and, on Windows only, a gradient
 * backdrop. It then reads the saved application section from settings, lets incoming text from
 * another app override it with Translate, and selects the matching flyout item.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

using MorseCode.Services.Settings;
using MorseCode.Views.About;
using MorseCode.Views.Learning.History;
using MorseCode.Views.Learning.History.SessionsHistory;
using MorseCode.Views.Learning.History.CharactersHistory;

namespace MorseCode
{
    public partial class AppShell : Shell
    {
        /// <summary>
        /// Expression-bodied, so each read builds a new brush: a left-to-right horizontal gradient
        /// whose alpha drops from 255 to 85.
        /// </summary>
        LinearGradientBrush uwpBackDrop =>
            new LinearGradientBrush(new GradientStopCollection
            {
                        new GradientStop(Color.FromRgba(0, 0, 0, 255), 0.1f),
                        new GradientStop(Color.FromRgba(0, 0, 0, 238), 0.2f),
                        new GradientStop(Color.FromRgba(0, 0, 0, 170), 0.3f),
                        new GradientStop(Color.FromRgba(0, 0, 0, 85), 1.0f),
            }, new Point(0, 0), new Point(1, 0));

        public AppShell()
        {
            // Must run before the switch below, since it creates the flyout fields that the switch
            // assigns to CurrentItem.
            InitializeComponent();
            FlyoutHeaderTemplate = new DataTemplate(CreateFlyoutHeader);

            if (PlatformHelper.IsWindows)
            {
                FlyoutBackdrop = uwpBackDrop;
            }

            // Registers detail pages that have no flyout entry, so they can still be reached by
            // navigating to these route strings.
            Routing.RegisterRoute("about/developerInfo", typeof(DeveloperInfoPage));
            Routing.RegisterRoute("about/privacyPolicy", typeof(PrivacyPolicyPage));
            Routing.RegisterRoute("learn/history", typeof(LearningHistoryPage));
            Routing.RegisterRoute("learn/history/sessionDetail", typeof(SessionDetailPage));
            Routing.RegisterRoute("learn/history/characterDetail", typeof(CharacterDetailPage));

            ApplicationSettings applicationSettings = new ApplicationSettings(new SettingsRepository());
            CurrentApplicationSection currentlySelectedShellSection = applicationSettings.CurrentApplicationSection;

            // Text shared from another app takes priority over the saved section.
            if (TextForTranslationFromAnotherApp.HasTextForTranslation) currentlySelectedShellSection = CurrentApplicationSection.Translate;

            switch (currentlySelectedShellSection)
            {
                // Translate sets nothing, so CurrentItem stays as InitializeComponent left it.
                case CurrentApplicationSection.Translate:
                    break;
                case CurrentApplicationSection.Learn:
                    CurrentItem = flyoutLearn;
                    break;
                case CurrentApplicationSection.CodesList:
                    CurrentItem = flyoutMorseCodesList;
                    break;
                case CurrentApplicationSection.QCodesList:
                    CurrentItem = flyoutQCodesList;
                    // Assigns the same flyout object at the item, section and content levels.
                    CurrentItem.CurrentItem = flyoutQCodesList;
                    CurrentItem.CurrentItem.CurrentItem = flyoutQCodesList;
                    break;
                case CurrentApplicationSection.ManualSending:
                    CurrentItem = flyoutManualSending;
                    break;
                case CurrentApplicationSection.Settings:
                    CurrentItem = flyoutSettings;
                    break;
                case CurrentApplicationSection.About:
                    CurrentItem = flyoutAbout;
                    break;
                default:
                    break;
            }
        }
    }
}
