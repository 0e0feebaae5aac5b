/*
 * Picks and applies the user-interface language. On start it chooses the saved code, else the
 * system culture, else English, and writes the choice back to settings. Switching sets the thread
 * cultures, the resource culture and the platform language. Culture lookups walk from a specific
 * culture up to its parents, so a regional variant finds its base language.
 */
using System.Globalization;
using System.Linq;
using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.Services.Settings;
using Xamarin.Forms;

namespace MorseCode.Services
{
    /// <summary>
    /// Chooses the language of the user interface: the saved one, else the system language when it
    /// is supported, else English.
    /// </summary>
    public class LanguageSelectorService
    {
        private const string DefaultLanguageCode = "en";

        public static CultureInfo GetCurrentCulture()
        {
            return CultureInfo.CurrentUICulture;
        }

        public static SpecialCasesHandling SpecialCasesHandlingForCurrentLanguage =>
            GetCurrentCulture().TwoLetterISOLanguageName == "tr" ? SpecialCasesHandling.Turkish : SpecialCasesHandling.None;

        /// <summary>
        /// Unsupported cultures give null here and so are laid out left to right.
        /// </summary>
        public static FlowDirection FlowDirectionForCurrentLanguage =>
            FindSupportedLanguage(GetCurrentCulture())?.RightToLeft == true ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

        public void SelectLanguageOnStartAndSaveItToSettings(IApplicationSettings settings, CultureInfo? systemLanguage)
        {
            // A saved code must match a supported entry exactly; a null systemLanguage falls back
            // to the current UI culture; First throws unless an entry with code "en" exists.
            var language = LanguageVersion.SupportedLanguages.FirstOrDefault(l => l.Code == settings.LanguageCode)
                ?? FindSupportedLanguage(systemLanguage ?? GetCurrentCulture())
                ?? LanguageVersion.SupportedLanguages.First(l => l.Code == DefaultLanguageCode);

            // Writing the choice back lets later starts find it as the saved code.
            settings.LanguageCode = language.Code;
            SwitchLanguage(language);
        }

        public LanguageVersion GetCurrentLanguage(bool fallbackToDefaultLanguage)
        {
            var culture = GetCurrentCulture();
            var language = FindSupportedLanguage(culture);
            if (language == null)
            {
                // Without the fallback, an unsupported culture gets a bare entry that carries only
                // its two-letter code, not English.
                var code = fallbackToDefaultLanguage ? DefaultLanguageCode : culture.TwoLetterISOLanguageName;
                language = LanguageVersion.SupportedLanguages.FirstOrDefault(l => l.Code == code) ?? new LanguageVersion { Code = code };
            }
            return language;
        }

        public void SwitchLanguage(LanguageVersion languageVersion)
        {
            // The four assignments cover formatting and UI lookups on this thread and on threads
            // created later; Strings.Culture makes resource lookups use the same language.
            var culture = new CultureInfo(languageVersion.Code);
            CultureInfo.CurrentUICulture = culture;
            CultureInfo.CurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            Strings.Culture = culture;
            // When no platform setter is registered, the platform step is skipped.
            DependencyService.Get<IApplicationLanguageSetter>()?.SetLanguage(culture, languageVersion);
        }

        private static LanguageVersion FindSupportedLanguage(CultureInfo culture)
        {
            // For example, "pt-BR" tries "pt-BR" and then "pt"; the loop stops at the invariant
            // culture, whose name is empty.
            for (var c = culture; c != null && c.Name != string.Empty; c = c.Parent)
            {
                var language = LanguageVersion.SupportedLanguages.FirstOrDefault(l => l.IsForLanguage(c.Name));
                if (language != null)
                {
                    return language;
                }
            }
            // A last try by the two-letter name, for cultures whose parent chain matched nothing.
            return LanguageVersion.SupportedLanguages.FirstOrDefault(l => l.IsForLanguage(culture.TwoLetterISOLanguageName));
        }
    }
}
