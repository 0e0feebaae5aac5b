/*
 * Describes each language the app can be shown in and keeps one shared, lazily built list of them;
 * callers read SupportedLanguages, find an entry by code with IsForLanguage and display it by its
 * native name.
 */
using System.Collections.Generic;

namespace MorseCode.Models
{
    public class LanguageVersion
    {
        private bool selectOnlyManually = false; // if true, app will not suggest this language when it changes system language

        private static List<LanguageVersion> supportedLanguages;

        /// <summary>
        /// Compared by IsForLanguage with exact, case-sensitive equality, so "zh-Hans" does not
        /// match "zh-hans".
        /// </summary>
        public string Code { get; set; } // Language code

        public string Name { get; set; } // Native name

        /// <summary>
        /// Only the Arabic entry in the built-in list sets this to true.
        /// </summary>
        public bool RightToLeft { get; set; }

        public static List<LanguageVersion> SupportedLanguages
        {
            get
            {
                // Built on the first read only; later reads return the same list instance, so a
                // change one caller makes to it is seen by all callers.
                if (supportedLanguages == null)
                {
                    // https://docs.microsoft.com/en-us/dotnet/api/system.globalization.cultureinfo
                    supportedLanguages = new List<LanguageVersion>()
                    {
                        new LanguageVersion { Code="cs", Name="Čeština" },
                        new LanguageVersion { Code="de", Name="Deutsch" },
                        new LanguageVersion { Code="en", Name="English" },
                        new LanguageVersion { Code="es", Name="Español" },
                        new LanguageVersion { Code="fr", Name="Français" },
                        new LanguageVersion { Code="hr", Name="Hrvatski" },
                        new LanguageVersion { Code="it", Name="Italiano" },
                        new LanguageVersion { Code="no", Name="Norsk (Bokmål)" },
                        new LanguageVersion { Code="pt", Name="Português" },
                        new LanguageVersion { Code="ro", Name="Română" },
                        new LanguageVersion { Code="sk", Name="Slovenčina" },
                        new LanguageVersion { Code="fi", Name="Suomen kieli" },
                        new LanguageVersion { Code="tr", Name="Türkçe" },
                        new LanguageVersion { Code="bg", Name="Български (Bulgarian)" },
                        new LanguageVersion { Code="zh-Hans", Name="简体中文 (Simplified Chinese)" },
                        new LanguageVersion { Code="zh-Hant", Name="繁體中文 (Traditional Chinese)" },
                        new LanguageVersion { Code="bn", Name="বাংলা (Bengali)" },
                        new LanguageVersion { Code="ar", Name="العربية(Arabic)", RightToLeft = true }
                    };
                }

                return supportedLanguages;
            }
        }

        public bool SelectOnlyManually => selectOnlyManually;

        /// <summary>
        /// True only on an exact match of the whole code, so a regional code such as "en-US" does
        /// not match "en".
        /// </summary>
        public bool IsForLanguage(string languageCode)
        {
            if (Code == languageCode)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the native name, so anything that displays this object through ToString shows
        /// that name.
        /// </summary>
        public override string ToString() => Name;
    }
}
