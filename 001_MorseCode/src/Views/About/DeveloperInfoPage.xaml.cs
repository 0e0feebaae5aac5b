/*
 * A developer diagnostics page. Each time it appears, it reloads the logger's entries into a
 * collection view. Its button handlers show environment, culture and version details in an alert,
 * clear the log, delete cached sound files after confirmation, write test log entries, and open a
 * sound setting page modally. The page registers itself with the Logger both in the constructor
 * and on every appearance. A single boolean field stops repeated taps from pushing the sound page
 * again while a push is still being awaited.
 */
using System;
using System.Globalization;
using MorseCode.Services;
using MorseCode.Services.Players;
using MorseCode.Services.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Strings = MorseCode.Resources.Strings;

namespace MorseCode.Views.About
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeveloperInfoPage : ContentPage
    {
        /// <summary>
        /// Set just before the modal push and reset once that push has completed, so taps arriving
        /// in between return without opening a second page.
        /// </summary>
        private bool developerSoundSettingPageIsOpening;

        public DeveloperInfoPage()
        {
            Logger.SetPage(nameof(DeveloperInfoPage));
            this.InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Repeated here because the constructor runs only once, while the page can appear
            // again after other pages have been shown over it.
            Logger.SetPage(nameof(DeveloperInfoPage));
            base.OnAppearing();

            // Read on every appearance so that entries logged on other pages since the last visit
            // are shown.
            var logData = Logger.GetLog();
            logCollectionView.ItemsSource = null; // This force the CollectionView to reload data
            logCollectionView.ItemsSource = logData;
        }

        private async void ShowLanguageInfo(object sender, EventArgs e)
        {
            // The page size is rounded to whole units for display, e.g. 411.43 becomes 411. It is
            // shown next to PlatformHelper's window size so the two can be compared.
            var width = Math.Round(this.Width, 0);
            var height = Math.Round(this.Height, 0);

            var systemLanguage = (App.Current as App).SystemLanguage;
            var currentLanguage = LanguageSelectorService.GetCurrentCulture();
            var settings = new ApplicationSettings(new SettingsRepository());

            // The service may be missing; the null-conditional accesses then yield null, which
            // string concatenation renders as empty text after "value: " and "has value: ".
            var legacyAppCenterSettings = DependencyService.Get<ILegacyAppCenterSettings>();

            var message = "AppCenter enabled: value: "
                          + legacyAppCenterSettings?.IsNetworkRequestsAllowed
                          + ", has value: "
                          + legacyAppCenterSettings?.HasNetworkRequestsAllowedSettingBeenSet
                          + Environment.NewLine
                          + $"Screen size (this): {width} x {height}"
                          + Environment.NewLine
                          + $"Screen size (helper): {PlatformHelper.WindowWidth} x {PlatformHelper.WindowHeight}"
                          + Environment.NewLine
                          + $"Screen refresh rate: {DeviceDisplay.MainDisplayInfo.RefreshRate}"
                          + Environment.NewLine
                          + "Learning result database: "
                          + PlatformHelper.DatabaseFullPath
                          + Environment.NewLine
                          + "Cache directory: "
                          + SoundFilesCache.CacheDirectory
                          + Environment.NewLine
                          + "settings.LanguageCode: "
                          + settings.LanguageCode
                          + Environment.NewLine
                          + CultureInfoToString(currentLanguage, "CurrentCulture")
                          + CultureInfoToString(systemLanguage, "SystemCulture", alsoParent: true)
                          + $"Resources.Strings.Culture = {Strings.Culture}"
                          + Environment.NewLine
                          + $"IsFirstLaunchEver: {ApplicationUpdateHelper.IsFirstLaunchEver}"
                          + Environment.NewLine
                          + $"IsFirstLaunchForCurrentVersion: {ApplicationUpdateHelper.IsFirstLaunchForCurrentVersion}"
                          + Environment.NewLine
                          + "PreviousVersion: "
                          + ApplicationUpdateHelper.VersionFromPreviousRun
                          + Environment.NewLine
                          + "CurrentVersion: "
                          + ApplicationUpdateHelper.CurrentVersion;

            await this.DisplayAlert(
                "Info",
                message,
                "OK");
        }

        /// <summary>
        /// Returns four lines per culture, each prefixed with the description, or a single
        /// "description=null" line for a null culture. With alsoParent it recurses once into Parent
        /// with the description extended. For a system culture of "cs-CZ", this adds lines such as
        /// "SystemCulture.Parent.2lettersCode=cs". The recursive call keeps alsoParent false, so
        /// only one parent level is printed.
        /// </summary>
        private string CultureInfoToString(CultureInfo culture, string description, bool alsoParent = false)
        {
            if (culture == null)
            {
                return description + "=null" + Environment.NewLine;
            }

            var result = description + ".2lettersCode=" + culture.TwoLetterISOLanguageName + Environment.NewLine
                                     + description + ".EnglishName=" + culture.EnglishName + Environment.NewLine
                                     + description + ".NativeName=" + culture.NativeName + Environment.NewLine
                                     + $"{description}.ToString={culture}" + Environment.NewLine;

            if (alsoParent && culture.Parent != null)
            {
                result += Environment.NewLine + this.CultureInfoToString(culture.Parent, description + ".Parent");
            }

            return result;
        }

        private void ClearErrorLog(object sender, EventArgs e)
        {
            // The log is cleared first and then read back, so the view reflects whatever the
            // logger holds after clearing.
            Logger.ClearLog();

            var logData = Logger.GetLog();
            logCollectionView.ItemsSource = null; // This force the CollectionView to reload data
            logCollectionView.ItemsSource = logData;
        }

        private async void ClearCachedFiles(object sender, EventArgs e)
        {
            var files = new string[0];
            try
            {
                files = SoundFilesCache.GetCachedFiles();
            }
            catch (Exception ex)
            {
                Logger.LogError("Error getting the list of cached files that should be deleted.", ex);

                await this.DisplayAlert(
                    "Error",
                    "Error getting the list of cached files that should be deleted.",
                    Strings.OK);

                return;
            }

            // With nothing cached, the user is told so and the handler stops before asking for
            // confirmation.
            if (files.Length == 0)
            {
                await this.DisplayAlert(
                    "Delete cached files",
                    "There are no cached files that could be deleted.",
                    Strings.OK);

                return;
            }

            // The two-button alert returns true for the OK button and false for Cancel, so only OK
            // proceeds to deletion.
            if (!await this.DisplayAlert(
                "Delete cached files",
                $"Delete {files.Length} files?",
                Strings.OK,
                Strings.Cancel))
            {
                return;
            }

            var numberOfDeletedFiles = 0;
            try
            {
                // The count returned by the cache is reported as it is, not recomputed from
                // files.Length.
                numberOfDeletedFiles = SoundFilesCache.ClearCachedFiles(files);
            }
            catch (Exception ex)
            {
                Logger.LogError("Error deleting a cached files", ex);

                await this.DisplayAlert(
                    "Error",
                    ex.Message,
                    Strings.OK);
            }

            // If deletion threw, the error alert above has already been shown, and execution still
            // reaches this summary with the count left at 0.
            await this.DisplayAlert(
                "Delete cached files",
                $"{numberOfDeletedFiles} files have been successfully deleted.",
                Strings.OK);
        }

        private void LogTestErrorMessage(object sender, EventArgs e)
        {
            Logger.LogInfo("A test error message");
        }

        private void SendTestErrorReport(object sender, EventArgs e)
        {
            // Logs an error entry with a null exception object, so only the message is passed.
            Logger.LogError("Testovaci chyba", null);
        }

        private async void OpenDeveloperSoundSettingPage(object sender, EventArgs e)
        {
            if (this.developerSoundSettingPageIsOpening)
            {
                return;
            }

            this.developerSoundSettingPageIsOpening = true;

            var developerSoundSettingPage = new DeveloperSoundSetting();
            // Awaiting the push keeps the guard flag set until navigation has completed.
            await Shell.Current.Navigation.PushModalAsync(developerSoundSettingPage);

            this.developerSoundSettingPageIsOpening = false;
        }
    }
}
