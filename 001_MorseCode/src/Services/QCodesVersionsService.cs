using MorseCode.Models;
using System.Collections.Generic;
using System.Linq;

namespace MorseCode.Services
{
    /// <summary>
    /// Provides available Q-code versions.
    /// </summary>
    public class QCodesVersionsService
    {
        /// <summary>
        /// Each instance holds its own list. Language is compared by exact, case-sensitive
        /// equality.
        /// </summary>
        public List<QCodesVersion> All { get; } = new List<QCodesVersion>()
        {
            // English (international)
            new QCodesVersion()
            {
                FileName = "QCodesEnglishHamRadio.json",
                Language = "en",
            },

            // Czech (international)
            new QCodesVersion()
            {
                FileName = "QCodesCzechHamRadio.json",
                Language = "cs",
            },

            // Slovak (international)
            new QCodesVersion()
            {
                FileName = "QCodesSlovak.json",
                Language = "sk",
            },

            // German (international)
            new QCodesVersion()
            {
                FileName = "QCodesGerman.json",
                Language = "de",
            },

            // French (international)
            new QCodesVersion()
            {
                FileName = "QCodesFrench.json",
                Language = "fr",
            },

            // Spanish (international)
            new QCodesVersion()
            {
                FileName = "QCodesSpanish.json",
                Language = "es",
            },

            // Portuguese (international)
            new QCodesVersion()
            {
                FileName = "QCodesPortuguese.json",
                Language = "pt",
            },

            // Bulgarian
            new QCodesVersion()
            {
                FileName = "QCodesBulgarian.json",
                Language = "bg",
            },
        };

        public QCodesVersion GetSuitableVersionForLanguage(string language)
        {
            QCodesVersion version = null;
            // "en-US" or "EN" match nothing here and fall through to the fallbacks below.
            version = this.All.FirstOrDefault(ver => ver.Language == language);

            // Slovak should be pretty similar to Czech, so Czech will be better choise than English
            if (version == null && language == "sk")
            {
                // Slovak falls back to Czech before English, but only when no "sk" entry exists.
                version = this.All.FirstOrDefault(ver => ver.Language == "cs");
            }

            // Not found - use English as the default
            if (version == null)
            {
                // Every language without its own entry gets English.
                version = this.All.FirstOrDefault(ver => ver.Language == "en");
            }

            // English is not available either - take the first
            // We need to return something!
            if (version == null)
            {
                // Null is returned only when All is empty.
                version = this.All.FirstOrDefault();
            }

            return version;
        }
    }
}
