/*
 * Backs the About page, which serves as its own binding context, so its XAML reads the platform
 * flags, website and store links and texts defined here and invokes its commands. Website values
 * exist only on Windows, and the URL follows the current UI language. The Google Play link is
 * built only off Android. Store links carrying a QR code file open a popup filled from the link,
 * while others launch their URL. Repeated taps on the app name lead to developer info, and
 * appearing records the About section in application settings.
 */
using MorseCode.Services;
using MorseCode.Services.Settings;
using MorseCode.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.About
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public const string MyEmail = "author@morsecode.example";
        const string WebsiteUrlEnglish = "https://morsecode.example/";
        const string WebsiteUrlCzech = "https://morsecode.example/cs/";

        int clicksOnAppName;
        const int clicksRequiredToOpenDeveloperInfo = 6;

        public AboutPage()
        {
            Logger.SetPage("AboutPage");

            // On Android this block is skipped, so LinkToGooglePlay stays null there.
            if (PlatformIsNotAndroid)
            {
                LinkToGooglePlay = new LinkToStore()
                {
                    Name = MorseCode.Resources.Strings.DownloadFromGooglePlay,
                    Url = "https://play.google.com/store/apps/details?id=com.example.morsecode",
                    QrCodeFileName = "QRGooglePlay.png",
                };
            }

            InitializeComponent();

            // Bindings resolve when the context is assigned, and LinkToGooglePlay raises no change
            // notification, so it has to be set before this line.
            BindingContext = this;
        }

        public bool PlatformIsNotAndroid
        {
            get
            {
                return !PlatformHelper.IsAndroid;
            }
        }


        public bool PlatformIsNotUWP
        {
            get
            {
                return !PlatformHelper.IsWindows;
            }
        }

        public bool WebsiteLinkShouldBeVisible
        {
            get
            {
                // True only on Windows, the same case in which WebsiteTitle and WebsiteUrl return
                // non-null values.
                return !PlatformIsNotUWP;
            }
        }

        public string WebsiteTitle
        {
            get
            {
                if (PlatformIsNotUWP)
                {
                    return null;
                }

                return WebsiteUrlEnglish;
            }
        }

        public string WebsiteUrl
        {
            get
            {
                if (PlatformIsNotUWP)
                {
                    return null;
                }

                // Czech and Slovak UI languages get the Czech site and every other code gets the
                // English one; for example "sk" yields WebsiteUrlCzech and "de" yields
                // WebsiteUrlEnglish.
                var languageSelector = new LanguageSelectorService();
                string currentLanguageCode = languageSelector.GetCurrentLanguage(false).Code;

                if (currentLanguageCode == "cs" ||
                    currentLanguageCode == "sk")
                    return WebsiteUrlCzech;

                return WebsiteUrlEnglish;
            }
        }

        public LinkToStore LinkToGooglePlay { get; private set; }

        public System.Windows.Input.ICommand OpenLinkCommand =>
            new Command<LinkToStore>(async (LinkToStore link) =>
            {
                // A link without a QR code file is launched directly, and a failure is only
                // logged, not shown to the user. A link with one fills the popup's title,
                // hyperlink and image from the link before opening it.
                if (string.IsNullOrEmpty(link.QrCodeFileName))
                {
                    try
                    {
                        await Launcher.OpenAsync(link.Url);

                    }
                    catch (System.Exception exception)
                    {
                        Logger.LogError("Error when opening link to store from About page", exception);
                    }
                }
                else
                {
                    popupWindow.Title = link.Name;
                    popupWindowHyperlink.Text = link.Url;
                    popupWindowHyperlink.Url = link.Url;
                    popupWindowQrCodeImage.Source = link.QrCodeFileName;
                    popupWindow.OpenPopupWindow();
                }
            });

        public System.Windows.Input.ICommand ComposeEmailCommand =>
            new AsyncCommand(ComposeEmail);

        async Task ComposeEmail()
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = MorseCode.Resources.Strings.ProgramName,
                    To = new List<string>() { MyEmail }
                };
                await Email.ComposeAsync(message);
                System.Console.WriteLine("Returned from ComposeAsync");
            }
            catch (Exception ex)
            {
                // When no IToast implementation is registered, toast is null and the error only
                // reaches the log.
                var toast = DependencyService.Get<IToast>();
                toast?.Show(ex.Message, true);
                Logger.LogError("Error while sending e-mail from AboutPage", ex);
            }
        }

        public System.Windows.Input.ICommand ViewPrivacyPolicyCommand =>
            new Command(async () => await Shell.Current.GoToAsync("//about/privacyPolicy"));

        public System.Windows.Input.ICommand ShowDeveloperInfoCommand =>
            new Command<string>(async (_) =>
            {
                // The count lives on this page instance and resets only once the threshold is
                // reached. The sixth tap navigates and sets it back to 0, so a seventh tap starts
                // counting again from 1.
                clicksOnAppName++;

                if (clicksOnAppName >= clicksRequiredToOpenDeveloperInfo)
                {
                    await Shell.Current.GoToAsync("//about/developerInfo");
                    clicksOnAppName = 0;
                }
            });

        public string InformationOnMorseCodeAndQCodes
        {
            get
            {
                return MorseCode.Resources.Strings.InformationOnMorseCodeAndQCodes;
            }
        }

        public string InformationOnUsedIconsOnAndroid
        {
            get
            {
                return MorseCode.Resources.Strings.InformationOnUsedIconsOnAndroid;
            }
        }

        protected override void OnAppearing()
        {
            // The logger page is set again here because the constructor runs once, while the page
            // can appear many times.
            Logger.SetPage("AboutPage");

            base.OnAppearing();

            // Each appearance stores About as the current application section through a new
            // settings object.
            var applicationSettings = new ApplicationSettings(new SettingsRepository());
            applicationSettings.CurrentApplicationSection = CurrentApplicationSection.About;
        }
    }
}
