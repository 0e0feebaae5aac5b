/*
 * Converts Korean text between whole Hangul syllables and their separate jamo letters. Both
 * conversions index the same three jamo arrays and use the Unicode syllable formula 0xAC00 +
 * initial·588 + medial·28 + final. SeparateSyllablesInText splits each syllable into two or three
 * jamo. ComposeSyllablesInText goes the other way, greedily grouping runs of jamo into syllables
 * by looking up to three characters ahead. Both record in the TranslationResult how many input
 * characters produced each output piece.
 */
using MorseCode.Models;
using System;
using System.Linq;
using Xamarin.Forms.Internals;

namespace MorseCode.Services.LinguisticTools
{
    /// <summary>
    /// The array orders follow the syllable formula: 19 initials, 21 medials and 28 finals, where
    /// final index 0 is a space that stands for "no final". 588 equals 21 × 28.
    /// </summary>
    public static class KoreanTools
    {
        // https://en.wikipedia.org/wiki/Hangul_compatibility_Jamo

        public static char[] InitSound = new char[] { 'ㄱ', 'ㄲ', 'ㄴ', 'ㄷ', 'ㄸ', 'ㄹ', 'ㅁ', 'ㅂ', 'ㅃ', 'ㅅ', 'ㅆ', 'ㅇ', 'ㅈ', 'ㅉ', 'ㅊ', 'ㅋ', 'ㅌ', 'ㅍ', 'ㅎ' };

        public static char[] MedialSound = new char[] { 'ㅏ', 'ㅐ', 'ㅑ', 'ㅒ', 'ㅓ', 'ㅔ', 'ㅕ', 'ㅖ', 'ㅗ', 'ㅘ', 'ㅙ', 'ㅚ', 'ㅛ', 'ㅜ', 'ㅝ', 'ㅞ', 'ㅟ', 'ㅠ', 'ㅡ', 'ㅢ', 'ㅣ' };

        public static char[] FinalSound = new char[] { ' ', 'ㄱ', 'ㄲ', 'ㄳ', 'ㄴ', 'ㄵ', 'ㄶ', 'ㄷ', 'ㄹ', 'ㄺ', 'ㄻ', 'ㄼ', 'ㄽ', 'ㄾ', 'ㄿ', 'ㅀ', 'ㅁ', 'ㅂ', 'ㅄ', 'ㅅ', 'ㅆ', 'ㅇ', 'ㅈ', 'ㅊ', 'ㅋ', 'ㅌ', 'ㅍ', 'ㅎ' };

        /// <summary>
        /// Example: ㅎ (18), ㅏ (0) and ㄴ (4) give 0xAC00 + 18·588 + 0·28 + 4 = 0xD55C, which is 한. A
        /// null third character uses final index 0, which gives a syllable with no final.
        /// </summary>
        public static string ComposeSyllable(char firstChar, char secondChar, char? thirdChar)
        {
            int initIndex = InitSound.IndexOf(firstChar);
            int medialIndex = MedialSound.IndexOf(secondChar);
            int finalIndex = thirdChar.HasValue ? FinalSound.IndexOf(thirdChar.Value) : 0;
            // If any index is negative, no syllable is built and the characters are simply
            // concatenated. A null third character then adds nothing to the output.
            if (initIndex >= 0 && medialIndex >= 0 && finalIndex >= 0)
            {
                // found the character in Korean characater set
                return (char)(0xAC00 + initIndex * 588 + medialIndex * 28 + finalIndex) + "";
            }
            else
            {
                // not korean syllable
                return $"{firstChar}{secondChar}{thirdChar}";
            }
        }

        /// <summary>
        /// 19 × 588 syllables starting at 0xAC00 end at 0xD7A3.
        /// </summary>
        public static bool IsKoreanSyllable(char character)
        {
            return character >= 0xAC00 && character <= 0xD7A3;
        }

        public static bool IsKoreanInitCharacter(char character)
        {
            return InitSound.Contains(character);
        }

        public static bool IsKoreanMedialCharacter(char character)
        {
            return MedialSound.Contains(character);
        }

        /// <summary>
        /// The space at FinalSound[0] is a placeholder for "no final" and must not count as a jamo.
        /// </summary>
        public static bool IsKoreanFinalCharacter(char character)
        {
            return FinalSound.Contains(character) && character != ' ';
        }

        public static bool IsKoreanSingleCharacter(char character)
        {
            return IsKoreanInitCharacter(character) || IsKoreanMedialCharacter(character) || IsKoreanFinalCharacter(character);
        }

        /// <summary>
        /// Inverts ComposeSyllable. Characters outside the syllable block come back as a
        /// one-character string.
        /// </summary>
        public static string SeparateSyllable(char syllable)
        {
            if (IsKoreanSyllable(syllable))
            {
                // Example for 한 (0xD55C): code = 10588. Then final = 10588 % 28 = 4 (ㄴ), medial =
                // 378 % 21 = 0 (ㅏ) and initial = 378 / 21 = 18 (ㅎ).
                int code = syllable - 0xAC00;
                int finalSoundCode = code % 28;
                int medialSoundCode = (code - finalSoundCode) / 28 % 21;
                int initSoundCode = ((code - finalSoundCode) / 28 - medialSoundCode) / 21;
                // Final code 0 means the syllable has no final consonant, so only two jamo are
                // returned.
                if (finalSoundCode > 0)
                {
                    // it has all 3 jamos
                    return $"{InitSound[initSoundCode]}{MedialSound[medialSoundCode]}{FinalSound[finalSoundCode]}";
                }
                else
                {
                    return $"{InitSound[initSoundCode]}{MedialSound[medialSoundCode]}";
                }
            }
            return "" + syllable;
        }

        /// <summary>
        /// One syllable becomes two or three output characters, but it is recorded as covering a
        /// single input character.
        /// </summary>
        public static TranslationResult SeparateSyllablesInText(string text)
        {
            var builder = new TranslationResultBuilder();

            for (int i = 0; i < text.Length; i++)
            {
                if (IsKoreanSyllable(text[i]))
                {
                    // Korean Syllable is one character, the translation is many characters
                    var translation = SeparateSyllable(text[i]);
                    builder.AppendTranslation(translation, 1);
                }
                else
                {
                    builder.AppendTranslation(text[i], 1);
                }
            }
            return builder.GetTranslation();
        }

        public static TranslationResult ComposeSyllablesInText(string str)
        {
            int x = 0;
            var builder = new TranslationResultBuilder();
            while (x < str.Length)
            {
                // Characters that are not jamo are copied one at a time. Only jamo start a
                // grouping attempt.
                if (!IsKoreanSingleCharacter(str[x]))
                {
                    // koreanChar does not have eny relation to syllable, just use it
                    builder.AppendTranslation(str[x], 1);
                    ++x;
                }
                else
                {
                    // koreanChar can be single jamo or part of syllable
                    // lets find out how 
                    int charactersUsed = 1;
                    var remainingLetters = str.Length - x;
                    var currentIsMedial = IsKoreanMedialCharacter(str[x]);
                    var isNextOneKoreanCharacter = remainingLetters >= 2 && IsKoreanSingleCharacter(str[x + 1]);
                    var isNextOneMedialCharacter = remainingLetters >= 2 && IsKoreanMedialCharacter(str[x + 1]);
                    var isNextSecondOneKoreanCharacter = remainingLetters >= 3 && IsKoreanSingleCharacter(str[x + 2]);
                    var isNextSecondOneMedialCharacter = remainingLetters >= 3 && IsKoreanMedialCharacter(str[x + 2]);
                    var isNextThirdOneKoreanCharacter = remainingLetters >= 4 && IsKoreanSingleCharacter(str[x + 3]);
                    var isNextThirdOneMedialCharacter = remainingLetters >= 4 && IsKoreanMedialCharacter(str[x + 3]);
                    // A syllable needs a non-medial jamo followed by a medial one. Otherwise the
                    // jamo stays alone, with charactersUsed at 1.
                    if (remainingLetters >= 2 && isNextOneKoreanCharacter &&
                        !currentIsMedial && isNextOneMedialCharacter)
                    {
                        // A third non-medial jamo is taken as a final consonant, except when a
                        // medial follows it. In that case it starts the next syllable. Example:
                        // ㅎㅏㄴㅏ uses 2 and gives 하나, while ㅎㅏㄴㄱㅡㄹ uses 3 twice and gives 한글.
                        if (remainingLetters >= 3 && isNextSecondOneKoreanCharacter && !isNextSecondOneMedialCharacter)
                        {
                            if (remainingLetters >= 4 && isNextThirdOneKoreanCharacter && isNextThirdOneMedialCharacter)
                            {
                                charactersUsed = 2;
                            }
                            else
                            {
                                charactersUsed = 3;
                            }
                        }
                        else
                        {
                            charactersUsed = 2;
                        }
                    }

                    string character = str.Substring(x, charactersUsed);
                    var translation = string.Empty;
                    if (character.Length == 1)
                    {
                        translation = character;
                    }
                    else if (character.Length == 2)
                    {
                        translation = ComposeSyllable(character[0], character[1], null);
                    }
                    else if (character.Length >= 3)
                    {
                        translation = ComposeSyllable(character[0], character[1], character[2]);
                    }
                    // Passes the number of jamo consumed, so the result can map each composed
                    // syllable back to its source span.
                    builder.AppendTranslation(translation, charactersUsed);
                    x = x + charactersUsed;
                }
            }

            return builder.GetTranslation();
        }
    }
}
