using System;
using System.Linq;
using System.Text;
using MorseCode.Resources;
using MorseCode.Services;

namespace MorseCode.Models
{
    public class MorseCodeVersion
    {
        // Morse code version provides list of morse codes (alphabet, code table, code set)
        // There are predefined code versions in the app and matching translation to morse code algorithm for each version.

        /// <summary>
        /// Name of the version in UI, it is also programming error if two versions have the same name!!!
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name of the file which stores codes for the version.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Order of version in UI list of code versions, increasing integer number.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Defines which languages use this code version and for which languages it should be automatically offered when selecting language
        /// </summary>
        /// 
        /// <remarks>
        /// null means "for all languages", "it" means "use for Italian", "no" is for Norwegian, "en" means English
        /// </remarks>
        public string[] Languages { get; set; } = new string[0]; // we are initializing it by default empty array to prevent problem with null array

        public MnemonicType MnemonicType { get; set; }

        public RemoveDiacriticsOption RemoveDiacriticsOption { get; set; } = RemoveDiacriticsOption.RemoveIfLetterIsNotFound;

        /// <summary>
        /// Never assigned here, so AfterTranslationToMorse stays null unless set by reflection.
        /// </summary>
        private Func<string, TranslationResult>
                             afterTranslationToMorse;

        public
                    Func<
                        string,
                        TranslationResult>
                    BeforeTranslationToMorse { get; set; }

        public
                Func<
                    string,
                    TranslationResult
                    >
                AfterTranslationToMorse => afterTranslationToMorse;

        /// <summary>
        /// Never assigned here, so BeforeTranslationFromMorse stays null.
        /// </summary>
        private Func<string, TranslationResult>
                             beforeTranslationFromMorse;

        public
                    Func<
                        string,
                        TranslationResult>
                    BeforeTranslationFromMorse => beforeTranslationFromMorse;

        public
                    Func<
                        string,
                        TranslationResult>
                    AfterTranslationFromMorse { get; set; }

        public override string ToString() => Name;

        public bool IsSuitableForLanguage(string languageCode)
        {
            // Null means every language; an empty array means none.
            if (Languages == null)
            {
                return true; // default for all languges
            }

            return
                Languages.Contains(
                    languageCode);
        }

        public string GetMnemonicHelpText()
        {
            if (MnemonicType == MnemonicType.None)
            {
                return null;
            }

            // The None check above and this case give the same result; unknown values return null
            // too.
            switch (MnemonicType)
            {
                case MnemonicType.Generic:
                    return Strings.TextInThirdColumnIsMnemonic;
                case MnemonicType.ShortVowelIsDotLongVowelIsDash:
                    // The vowel help text spans several lines, each ending in a newline.
                    var sb = new StringBuilder();
                    sb.Append(Strings.TextInThirdColumnIsMnemonic);
                    sb.Append(
                        " ");
                    sb.AppendLine(
                        Strings.MnemonicShortAndLongVowelsHelpText);
                    sb.AppendLine(
                        Strings.ShortVowelsExample);
                    sb.AppendLine(
                        Strings.LongVowelsExample);

                    return sb.ToString();
                case MnemonicType.SylableWithOIsDash:
                    return $"{Strings.TextInThirdColumnIsMnemonic} {Strings.MnemonicSyllableWithOIsDash}";
                case MnemonicType.SylableWithOOrLongOIsDash:
                    return $"{Strings.TextInThirdColumnIsMnemonic} {Strings.MnemonicSyllableWithOOrLongOIsDash}";
                case MnemonicType.SylableWithOOrOnIsDash:
                    return $"{Strings.TextInThirdColumnIsMnemonic} {Strings.MnemonicSyllableWithOOrOnIsDash}";
                case MnemonicType.RussianMelodies:
                    return $"{Strings.TextInThirdColumnIsMnemonic} {Strings.MnemonicRussianMelodies}";
                case MnemonicType.None:
                default:
                    return null;
            }
        }
    }
}
