using System.Linq;
using MorseCode.Resources;
using MorseCode.Services;

namespace MorseCode.Models
{
    public class MorseCodeItem
    {
        // Code of letter in Morse code, e.g. ".-".
        // Typically there is just one code, but some items hold more codes at the same time,
        // separated by MorseCodeInternalSeparator.

        public string MorseCode { get; set; }

        /// <summary>
        /// Separates several codes held by one item, e.g. two codes joined by one '/' count as two.
        /// </summary>
        public const char MorseCodeInternalSeparator = '/';

        public string Meaning { get; set; } // natural language letter, number or character as unicode char, for example "Š"

        /// <summary>
        /// These letters look the same in upper case, so both cases are shown in presentation.
        /// </summary>
        public const string IndistinguishableUpperCaseLetters = "ĐÐ";

        public string Mnemonics { get; set; } // optional

        // Group of the letter or number, for example letter, number, other character, etc.
        // It is used by the application to show groups - like letters, numbers, etc. in Codes list and also in learning.
        public MorseCodeGroup Group { get; set; }

        public MorseCodeSpecialMeaning SpecialMeaning { get; set; }

        /// <summary>
        /// When true, an answer with the diacritics removed does not count as a match.
        /// </summary>
        public bool MeaningMustMatchIncludingDiacritics { get; set; }

        public bool WholeWordOnly { get; set; }

        public bool MakeWholeWord { get; set; }

        public bool Hidden { get; set; }

        public bool IsUnofficial { get; set; }

        public bool IsAmbiguous { get; set; }

        public bool IsJapaneseWabun { get; set; }

        // If true, application does not change case of letters when used in codes list and in text (word) to morse code translator.
        public bool DoNotChangeLettersCase { get; set; }

        /// <summary>
        /// Could contain closing form of the meaning
        /// </summary>
        public string MeaningClosingForm { get; set; }

        public bool EnabledForTranslatorToMorse { get; set; } = true;

        public bool EnabledForTranslatorFromMorse { get; set; } = true;

        public bool EnabledForLearning { get; set; } = true;

        public bool EnabledForCodesList { get; set; } = true;

        public override string ToString() => $"{MorseCode} = {Meaning}";

        public int NumberOfCodesInMorseCode
        {
            get
            {
                int result = 1;
                // MorseCode must not be null; with no separator the count is 1.
                result += MorseCode.Count(ch => ch == MorseCodeInternalSeparator);
                return result;
            }
        }

        public string MeaningForPresentation // used for example for code list
        {
            get
            {
                // Contains on a string matches substrings, so a null Meaning throws and an empty
                // Meaning matches.
                if (IndistinguishableUpperCaseLetters.Contains(Meaning))
                {
                    return $"{Meaning}, {Meaning.ToLowerInvariant()}"; // for example "Đ, đ"
                }

                // Paired meanings show both forms through the localized opening-or-closing
                // template.
                if (MeaningClosingForm != null)
                {
                    return string.Format(Strings.OpeningOrClosingMeaning, Meaning, MeaningClosingForm);
                }

                return Meaning;
            }
        }

        public string MeaningForPresentationShort
        {
            get
            {
                if (IndistinguishableUpperCaseLetters.Contains(Meaning))
                {
                    return $"{Meaning}{Meaning.ToLowerInvariant()}"; // for example "Đđ"
                }

                if (MeaningClosingForm != null)
                {
                    return $"{Meaning}{MeaningClosingForm}";
                }

                return Meaning;
            }
        }

        // Use this method every time you want to use modify attributes, for example to change case for some letter stored to Dictionary
        public MorseCodeItem Clone()
        {
            return new MorseCodeItem
            {
                MorseCode = MorseCode,
                Meaning = Meaning,
                Mnemonics = Mnemonics,
                Group = Group,
                SpecialMeaning = SpecialMeaning,
                MeaningMustMatchIncludingDiacritics = MeaningMustMatchIncludingDiacritics,
                WholeWordOnly = WholeWordOnly,
                MakeWholeWord = MakeWholeWord,
                Hidden = Hidden,
                IsUnofficial = IsUnofficial,
                IsAmbiguous = IsAmbiguous,
                IsJapaneseWabun = IsJapaneseWabun,
                EnabledForTranslatorToMorse = EnabledForTranslatorToMorse,
                EnabledForTranslatorFromMorse = EnabledForTranslatorFromMorse,
                EnabledForLearning = EnabledForLearning,
                EnabledForCodesList = EnabledForCodesList,
                DoNotChangeLettersCase = DoNotChangeLettersCase,
                MeaningClosingForm = MeaningClosingForm
            };
        }
    }
}
