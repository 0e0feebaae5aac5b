/*
 * Normalizes Japanese kana for lookup by rewriting hiragana as katakana and small katakana as
 * their full-size letters. ToKatakana walks the text one character at a time, applying both steps
 * in that order, and records each result one-for-one in a TranslationResult.
 */
using MorseCode.Models;

namespace MorseCode.Services.LinguisticTools
{
    public static class JapaneseTools
    {
        /// <summary>
        /// Excluding the two standalone voicing marks keeps them from being shifted by the
        /// hiragana-to-katakana offset.
        /// </summary>
        public static bool IsHiragana(char ch)
        {
            // Hirigana https://en.wikipedia.org/wiki/Hiragana_(Unicode_block)
            // Present (3.0)	3040–309F	96 characters
            return ch >= 0x3040 && ch <= 0x309F && !IsKatakanaDiacritics(ch);
        }

        public static bool IsKatakanaDiacritics(char ch)
        {
            // Katakana https://en.wikipedia.org/wiki/Katakana#Unicode
            // dakuten 	゛	U+309B
            // handakuten 	゜	U+309C
            return ch == 0x309B || ch == 0x309C;
        }

        public static TranslationResult ToKatakana(string text)
        {
            var translation = new TranslationResultBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                var ch = text[i];
                if (IsHiragana(ch))
                {
                    // Converting first lets small hiragana also reach SmallToBigKatakana. For
                    // example, ぁ becomes ァ here and then ア on the next line.
                    ch = HiraganaToKatakana(ch);
                }
                ch = SmallToBigKatakana(ch);
                translation.AppendTranslation(ch, 1);
            }
            return translation.GetTranslation();
        }

        /// <summary>
        /// Hiragana and katakana share a layout offset by 0x60, so あ (U+3042) becomes ア (U+30A2).
        /// </summary>
        private static char HiraganaToKatakana(char ch)
        {
            return (char)(ch + 0x0060);
        }

        /// <summary>
        /// Any character without a case in this switch, including every full-size kana, is returned
        /// unchanged.
        /// </summary>
        private static char SmallToBigKatakana(char ch)
        {
            switch (ch)
            {
                case 'ァ':
                    return 'ア';
                case 'ィ':
                    return 'イ';
                case 'ゥ':
                    return 'ウ';
                case 'ェ':
                    return 'エ';
                case 'ォ':
                    return 'オ';
                case 'ッ':
                    return 'ツ';
                case 'ャ':
                    return 'ヤ';
                case 'ュ':
                    return 'ユ';
                case 'ョ':
                    return 'ヨ';
                case 'ヮ':
                    return 'ワ';
                case 'ヵ':
                    return 'カ';
                case 'ヶ':
                    return 'ケ';
                default:
                    return ch;
            }
        }
    }
}
