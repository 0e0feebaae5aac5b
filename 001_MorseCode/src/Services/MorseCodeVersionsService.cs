/*
 * Holds the fixed catalogue of Morse code variants and picks one by language, by file name, or as
 * the international default. Each MorseCodeVersion pairs a display name from the localized
 * resources with the embedded JSON file that MorseCodesListService loads. It also carries a
 * mnemonic style, a diacritics policy, the language codes it suits, and optional text hooks run
 * before translating to Morse or after translating from it. The list is built once per service
 * instance on the first read of All, and every lookup works from it.
 */
using System.Collections.Generic;
using System.Linq;
using MorseCode.Models;
using MorseCode.Services.LinguisticTools;
using MorseCode.Resources;

namespace MorseCode.Services
{
    public class MorseCodeVersionsService
    {
        /// <summary>
        /// Null until All is first read; after that, the same list and version objects are returned
        /// on every call.
        /// </summary>
        private List<MorseCodeVersion> all;
        /// <summary>
        /// The list is built on the first read of All or of any lookup, since every other member
        /// reads through All.
        /// </summary>
        public List<MorseCodeVersion> All
        {
            get
            {
                if (all == null)
                {
                    // The international entry must stay first. It is the only one with Order 0 and
                    // no Languages, and GetDefaultVersionForLanguage falls back to All.First()
                    // when no version suits a code. Names are read from Strings at this moment, so
                    // they stay in whatever culture was active when the list was built.
                    all = new List<MorseCodeVersion>()
                    {
                        new MorseCodeVersion()
                        {
                            // Of the 15 entries, Russian, Ukrainian, Bulgarian, Korean, Japanese
                            // and Arabic use RemoveDiacriticsOption.Preserve, and the rest use
                            // RemoveIfLetterIsNotFound. Korean alone sets both hooks, Greek sets
                            // only AfterTranslationFromMorse, and Japanese and Arabic set only
                            // BeforeTranslationToMorse. Arabic lists no language code at all. Each
                            // FileName must name an embedded resource under
                            // MorseCode.Data.MorseCodes, since that prefix is added when the codes
                            // are loaded.
                            Name = Strings.MorseCodeVersionInternational,
                            FileName = "MorseInternational.json",
                            Order = 0,
                            MnemonicType = MnemonicType.None,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.RemoveIfLetterIsNotFound,
                        },
                        new MorseCodeVersion()
                        {
                            Name = Strings.MorseCodeVersionCzech,
                            FileName = "MorseCzechStandard.json",
                            Order = 1,
                            MnemonicType = MnemonicType.ShortVowelIsDotLongVowelIsDash,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.RemoveIfLetterIsNotFound,
                            Languages = new[] { "cs" },
                        },
                        new MorseCodeVersion()
                        {
                            Name = Strings.MorseCodeVersionSlovak,
                            FileName = "MorseSlovak.json",
                            Order = 1,
                            MnemonicType = MnemonicType.ShortVowelIsDotLongVowelIsDash,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.RemoveIfLetterIsNotFound,
                            Languages = new[] { "sk" }
                        },
                        new MorseCodeVersion()
                        {
                            Name = Strings.MorseCodeVersionPolish,
                            FileName = "MorsePolish.json",
                            Order = 1,
                            MnemonicType = MnemonicType.SylableWithOOrLongOIsDash,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.RemoveIfLetterIsNotFound,
                            Languages = new[] { "pl" }
                        },
                        new MorseCodeVersion()
                        {
                            Name = Strings.MorseCodeVersionGreek,
                            FileName = "MorseGreek.json",
                            Order = 1,
                            MnemonicType = MnemonicType.None,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.RemoveIfLetterIsNotFound,
                            Languages = new[] { "el" },
                            AfterTranslationFromMorse = GreekTools.HandleDifferentFormsOfLowercaseSigma
                        },
                        new MorseCodeVersion()
                        {
                            Name = Strings.MorseCodeVersionRussian,
                            FileName = "MorseRussian.json",
                            Order = 1,
                            MnemonicType = MnemonicType.RussianMelodies,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.Preserve,
                            Languages = new[] { "ru" }
                        },
                        new MorseCodeVersion()
                        {
                            Name = Strings.MorseCodeVersionUkrainian,
                            FileName = "MorseUkrainianPlast.json",
                            Order = 1,
                            MnemonicType = MnemonicType.Generic,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.Preserve,
                            Languages = new[] { "uk" },
                        },
                        new MorseCodeVersion()
                        {
                            Name = Strings.MorseCodeVersionBulgarian,
                            FileName = "MorseBulgarian.json",
                            Order = 1,
                            MnemonicType = MnemonicType.None,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.Preserve,
                            Languages = new[] { "bg" }
                        },
                        new MorseCodeVersion()
                        {
                            Name = Strings.MorseCodeVersionGerman,
                            FileName = "MorseGerman.json",
                            Order = 1,
                            MnemonicType = MnemonicType.None,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.RemoveIfLetterIsNotFound,
                            Languages = new[] { "de" }
                        },
                        new MorseCodeVersion()
                        {
                            Name = Strings.MorseCodeVersionFrench,
                            FileName = "MorseFrench.json",
                            Order = 1,
                            MnemonicType = MnemonicType.SylableWithOOrOnIsDash,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.RemoveIfLetterIsNotFound,
                            Languages = new[] { "fr" }
                        },
                        new MorseCodeVersion()
                        {
                            Name = Strings.MorseCodeVersionSpanish,
                            FileName = "MorseSpanish.json",
                            Order = 1,
                            MnemonicType = MnemonicType.SylableWithOIsDash,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.RemoveIfLetterIsNotFound,  
                            Languages = new[] { "es" }
                        },
                        new MorseCodeVersion()
                        {
                            Name = Strings.MorseCodeVersionKorean,
                            FileName = "MorseKorean.json",
                            Order = 1,
                            MnemonicType = MnemonicType.None,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.Preserve,
                            Languages = new[] { "ko" },
                            BeforeTranslationToMorse = KoreanTools.SeparateSyllablesInText,
                            AfterTranslationFromMorse = KoreanTools.ComposeSyllablesInText
                        },
                        new MorseCodeVersion()
                        {
                            Name = Strings.MorseCodeVersionJapanese,
                            FileName = "MorseJapanese.json",
                            Order = 1,
                            MnemonicType = MnemonicType.None,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.Preserve,
                            Languages = new[] { "ja" },
                            BeforeTranslationToMorse = JapaneseTools.ToKatakana
                        },
                        new MorseCodeVersion()
                        {
                            Name = Strings.MorseCodeVersionArabic,
                            FileName = "MorseArabic.json",
                            Order = 1,
                            MnemonicType = MnemonicType.None,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.Preserve,
                            Languages = new string[0],
                            BeforeTranslationToMorse = ArabicTools.StandardizeArabicLettersBeforeTranslation
                        },
                        new MorseCodeVersion()
                        {
                            Name = Strings.MorseCodeVersionHungarian,
                            FileName = "MorseHungarian.json",
                            Order = 1,
                            MnemonicType = MnemonicType.Generic,
                            RemoveDiacriticsOption = RemoveDiacriticsOption.RemoveIfLetterIsNotFound,
                            Languages = new[] { "hu" },
                        },                        
                    };
                }
                return all;
            }
        }

        public List<MorseCodeVersion> AllOrdered
        {
            get
            {
                // Sorts by Order, then Name, into a new list on each call. The international
                // version comes first, then the others alphabetically by their localized names;
                // the version objects are the same ones held in All.
                return All
                    .OrderBy(version => version.Order)
                    .ThenBy(version => version.Name)
                    .ToList();
            }
        }

        public MorseCodeVersion GetDefaultVersionForLanguage(
            System.Globalization.CultureInfo language)
        {
            // Passes the culture's two-letter code, so a "cs-CZ" culture is looked up as "cs".
            return GetDefaultVersionForLanguage(language.TwoLetterISOLanguageName);
        }

        public MorseCodeVersion GetDefaultVersionForLanguage(
            string languageCode)
        {
            // Returns the first entry, in All order rather than AllOrdered order, for which
            // IsSuitableForLanguage accepts the code. If none does, the international version at
            // index 0 is returned, so the result is never null.
            return All.FirstOrDefault(ver =>
                ver.IsSuitableForLanguage(languageCode)) ??
                All.First();
        }

        public MorseCodeVersion GetInternationalMorseCode()
        {
            // Goes through the language lookup with "en": whichever version accepts "en" is
            // returned, and if none does, the fallback is the international entry.
            return GetDefaultVersionForLanguage("en");
        }

        public MorseCodeVersion GetVersionByFileName(string fileName)
        {
            // Matches the file name exactly and case-sensitively, and returns null when no version
            // uses it, e.g. for "MorseUnknown.json".
            return All.FirstOrDefault(ver => ver.FileName == fileName);
        }
    }
}
