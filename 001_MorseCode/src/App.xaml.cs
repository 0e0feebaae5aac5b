/*
 * Runs the app's startup in a fixed order: version tracking starts, settings are built over a
 * repository, the Morse code version is ensured, and a language is chosen and saved to those
 * settings. Then the status bar is colored for the current theme, the XAML is loaded and the shell
 * becomes the main page.
 */
using System.Globalization;
using MorseCode.Services;
using MorseCode.Services.Settings;
using MorseCode.Views;
using Xamarin.Forms;

namespace MorseCode
{
    public partial class App : Application
    {
        private readonly ISettingsRepository settingsRepository;
        private readonly IApplicationSettings settings;

        public CultureInfo SystemLanguage { get; private set; }

        public App()
        {
            ApplicationUpdateHelper.StartVersionsTracking();
            settingsRepository = new SettingsRepository();
            // The settings must exist before the version helper and language selector read or
            // write them.
            settings = new ApplicationSettings(settingsRepository);
            MorseCodeVersionHelper.EnsureMorseCodeVersionIsSet(settings);

            SystemLanguage = LanguageSelectorService.GetCurrentCulture();
            var languageSelector = new LanguageSelectorService();
            languageSelector.SelectLanguageOnStartAndSaveItToSettings(settings, null);

            SetStatusBarColors();
            // Re-colors the status bar whenever the system theme changes.
            RequestedThemeChanged += (s, e) =>
            {
                SetStatusBarColors();
            };

            InitializeComponent();

            MainPage = new AppShell();
        }

        public void SetStatusBarColors()
        {
            // Both checks run on their own, so if neither theme is reported, no color is set.
            if (PlatformHelper.IsDarkTheme)
            {
                var color = Color.FromRgb(18, 18, 18);
                var textColor = Color.White;
                // The null-conditional skips the call when no status bar service is registered for
                // the platform.
                DependencyService.Get<IStatusBar>()?.SetColor(color, textColor);
            }
            if (PlatformHelper.IsLightTheme)
            {
                var color = Color.FromRgb(20, 118, 210);
                var textColor = Color.White;
                DependencyService.Get<IStatusBar>()?.SetColor(color, textColor);
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
