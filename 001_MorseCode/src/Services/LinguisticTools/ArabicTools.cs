/*
 * Maps Arabic presentation-form characters back to their base letters, so that text using any
 * contextual glyph can be handled as plain letters. The Characters table lists each base letter
 * with its contextual forms. The char extension scans that table for a matching form, and the
 * string extension and StandardizeArabicLettersBeforeTranslation apply it to every character. The
 * string version returns plain text, while the other records each replacement one-for-one in a
 * TranslationResult.
 */
using MorseCode.Models;
using MorseCode.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MorseCode.Services.LinguisticTools
{
    public static class ArabicTools
    {
        /// <summary>
        /// Letters that only have isolated and final forms leave Medial and Initial null, so those
        /// slots never match a character. Base letters are never stored as forms here, so a base
        /// letter passes through standardizing unchanged.
        /// </summary>
        public static List<ArabCharacter> Characters { get; } = new List<ArabCharacter>
        {
            new ArabCharacter { General = 'ا', Isolated = 'ﺍ', Final = 'ﺎ' },
            new ArabCharacter { General = 'ب', Isolated = 'ﺏ', Final = 'ﺐ', Medial = 'ﺒ', Initial = 'ﺑ' },
            new ArabCharacter { General = 'ت', Isolated = 'ﺕ', Final = 'ﺖ', Medial = 'ﺘ', Initial = 'ﺗ' },
            new ArabCharacter { General = 'ث', Isolated = 'ﺙ', Final = 'ﺚ', Medial = 'ﺜ', Initial = 'ﺛ' },
            new ArabCharacter { General = 'ج', Isolated = 'ﺝ', Final = 'ﺞ', Medial = 'ﺠ', Initial = 'ﺟ' },
            new ArabCharacter { General = 'ح', Isolated = 'ﺡ', Final = 'ﺢ', Medial = 'ﺤ', Initial = 'ﺣ' },
            new ArabCharacter { General = 'خ', Isolated = 'ﺥ', Final = 'ﺦ', Medial = 'ﺨ', Initial = 'ﺧ' },
            new ArabCharacter { General = 'د', Isolated = 'ﺩ', Final = 'ﺪ' },
            new ArabCharacter { General = 'ذ', Isolated = 'ﺫ', Final = 'ﺬ' },
            new ArabCharacter { General = 'ر', Isolated = 'ﺭ', Final = 'ﺮ' },
            new ArabCharacter { General = 'ز', Isolated = 'ﺯ', Final = 'ﺰ' },
            new ArabCharacter { General = 'س', Isolated = 'ﺱ', Final = 'ﺲ', Medial = 'ﺴ', Initial = 'ﺳ' },
            new ArabCharacter { General = 'ش', Isolated = 'ﺵ', Final = 'ﺶ', Medial = 'ﺸ', Initial = 'ﺷ' },
            new ArabCharacter { General = 'ص', Isolated = 'ﺹ', Final = 'ﺺ', Medial = 'ﺼ', Initial = 'ﺻ' },
            new ArabCharacter { General = 'ض', Isolated = 'ﺽ', Final = 'ﺾ', Medial = 'ﻀ', Initial = 'ﺿ' },
            new ArabCharacter { General = 'ط', Isolated = 'ﻁ', Final = 'ﻂ', Medial = 'ﻄ', Initial = 'ﻃ' },
            new ArabCharacter { General = 'ظ', Isolated = 'ﻅ', Final = 'ﻆ', Medial = 'ﻈ', Initial = 'ﻇ' },
            new ArabCharacter { General = 'ع', Isolated = 'ﻉ', Final = 'ﻊ', Medial = 'ﻌ', Initial = 'ﻋ' },
            new ArabCharacter { General = 'غ', Isolated = 'ﻍ', Final = 'ﻎ', Medial = 'ﻐ', Initial = 'ﻏ' },
            new ArabCharacter { General = 'ف', Isolated = 'ﻑ', Final = 'ﻒ', Medial = 'ﻔ', Initial = 'ﻓ' },
            new ArabCharacter { General = 'ق', Isolated = 'ﻕ', Final = 'ﻖ', Medial = 'ﻘ', Initial = 'ﻗ' },
            new ArabCharacter { General = 'ك', Isolated = 'ﻙ', Final = 'ﻚ', Medial = 'ﻜ', Initial = 'ﻛ' },
            new ArabCharacter { General = 'ل', Isolated = 'ﻝ', Final = 'ﻞ', Medial = 'ﻠ', Initial = 'ﻟ' },
            new ArabCharacter { General = 'م', Isolated = 'ﻡ', Final = 'ﻢ', Medial = 'ﻤ', Initial = 'ﻣ' },
            new ArabCharacter { General = 'ن', Isolated = 'ﻥ', Final = 'ﻦ', Medial = 'ﻨ', Initial = 'ﻧ' },
            new ArabCharacter { General = 'ه', Isolated = 'ﻩ', Final = 'ﻪ', Medial = 'ﻬ', Initial = 'ﻫ' },
            new ArabCharacter { General = 'و', Isolated = 'ﻭ', Final = 'ﻮ' },
            new ArabCharacter { General = 'ي', Isolated = 'ﻱ', Final = 'ﻲ', Medial = 'ﻴ', Initial = 'ﻳ' },
            new ArabCharacter { General = 'آ', Isolated = 'ﺁ', Final = 'ﺂ' },
            new ArabCharacter { General = 'ة', Isolated = 'ﺓ', Final = 'ﺔ' },
            new ArabCharacter { General = 'ى', Isolated = 'ﻯ', Final = 'ﻰ' }
        };

        /// <summary>
        /// One table row holding a base letter and the contextual glyphs that should be folded back
        /// into it.
        /// </summary>
        public class ArabCharacter
        {
            public char General { get; set; }
            public char? Isolated { get; set; }
            public char? Final { get; set; }
            public char? Medial { get; set; }
            public char? Initial { get; set; }

            public override string ToString()
            {
                return $"{General}: {Isolated}, {Final}, {Medial}, {Initial}";
            }

            /// <summary>
            /// A null form compares unequal to every char, so a letter without medial or initial
            /// forms can only match on its isolated or final glyph.
            /// </summary>
            public bool IsContextualFormOfThisLetter(char character)
            {
                return character == Isolated
                    || character == Final
                    || character == Medial
                    || character == Initial;
            }
        }

        /// <summary>
        /// Returns the character unchanged when it is neither a listed form nor the separate hamza
        /// glyph, so non-Arabic text passes through untouched.
        /// </summary>
        public static char StandardizeArabicLetters(this char ch)
        {
            // SingleOrDefault throws if two rows claim the same glyph, so each form must appear in
            // only one row of Characters. The lookup is a linear scan of the table for every
            // character.
            var arabCharacter = Characters.SingleOrDefault(ac => ac.IsContextualFormOfThisLetter(ch));
            if (arabCharacter != null)
            {
                // replace contextual form of letter with the letter itself
                ch = arabCharacter.General;
            }

            // Hamza has no row in Characters, so its presentation glyph is mapped to the base
            // letter here.
            if (ch == 'ﺀ')
            {
                ch = 'ء';
            }
            return ch;
        }

        /// <summary>
        /// An empty string yields an empty string. The output has the same length as the input
        /// because each character maps to exactly one character.
        /// </summary>
        public static string StandardizeArabicLetters(this string text)
        {
            var sb = new StringBuilder();
            foreach (var ch in text)
            {
                _ = sb.Append(ch.StandardizeArabicLetters());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each input character is appended with a count of 1, so every output character stays
        /// aligned with the position of its source character.
        /// </summary>
        public static TranslationResult StandardizeArabicLettersBeforeTranslation(string text)
        {
            var output = new TranslationResultBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                var ch = text[i];
                var standardVersionOfChar = ch.StandardizeArabicLetters();
                output.AppendTranslation(standardVersionOfChar, 1);
            }
            return output.GetTranslation();
        }
    }
}
