using MorseCode.Services;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace MorseCode
{
    public static class StringExtensions
    {
        // For example "áâbcčdď" will be converted to "aabccdd"
        public static string RemoveDiacritics(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            // Lone surrogates are stripped first because String.Normalize throws ArgumentException
            // on invalid code points. FormD then splits a letter like "á" into "a" plus a
            // combining acute accent.
            string normalized = RemoveInvalidUnicodeCodePoints(text).Normalize(NormalizationForm.FormD);
            var stringBuilder = new StringBuilder();

            foreach (var character in normalized)
            {
                // Only NonSpacingMark characters are dropped, so the combining accents produced by
                // FormD disappear while base letters and spacing marks stay.
                if (CharUnicodeInfo.GetUnicodeCategory(character) == UnicodeCategory.NonSpacingMark)
                    continue;

                stringBuilder.Append(character);
            }

            // Recomposing with FormC joins any remaining decomposed sequences back into
            // precomposed characters where possible.
            return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }

        // Removes surrogate characters that are not part of a valid pair
        private static string RemoveInvalidUnicodeCodePoints(string text)
        {
            var builder = new System.Text.StringBuilder();

            // Example: 'a', U+D800, 'b' yields "ab", because the high surrogate is not followed by
            // a low one; a correct pair keeps both halves. A char is either high or low, so only
            // one of the two checks can change keep.
            for (var i = 0; i < text.Length; i++)
            {
                // Source: https://docs.microsoft.com/en-us/dotnet/api/system.char#utf-16-code-points
                bool keep = true;

                if (char.IsHighSurrogate(text[i]))
                {
                    // high surrogate is valid only if followed by low surrogate
                    keep = i < text.Length - 1 && char.IsLowSurrogate(text[i + 1]);
                }

                if (char.IsLowSurrogate(text[i]))
                {
                    // low surrogate is valid only if preceded by high surrogate
                    keep = i >= 1 && char.IsHighSurrogate(text[i - 1]);
                }

                if (keep)
                {
                    builder.Append(text[i]);
                }
            }

            return builder.ToString();
        }


       /// <summary>
       /// Returns null when nothing survives, for example for a lone surrogate or a lone combining
       /// mark such as U+0301. Otherwise it returns the first char of the result, so an accented
       /// letter yields the bare letter.
       /// </summary>
       public static char? RemoveDiacritics(this char text)
        {
            var noDiacritics = RemoveDiacritics(text.ToString());

            if (string.IsNullOrEmpty(noDiacritics))
            {
                return null;
            }

            return noDiacritics[0];
        }

        /// <summary>
        /// The two operations use separate keys, so each can report its problem once, independently
        /// of the other.
        /// </summary>
        private static string AddStringOnPositionProblem = "AddStringOnPositionProblem"; // Just to be shown only once per session to prevent massive log flooding.
        private static string RemoveCharacterOnPositionProblem = "RemoveCharacterOnPositionProblem"; // Just to be shown only once per session to prevent massive log flooding.

        /// <summary>
        /// Example: "Hello".HasSubstringOnPosition("LL", 2) is true with the default
        /// current-culture ignore-case comparison. A negative position, or a range that runs past
        /// the end, returns false instead of throwing.
        /// </summary>
        public static bool HasSubstringOnPosition(this string text, string substring, int position, StringComparison comparisonType = StringComparison.CurrentCultureIgnoreCase)
        {
            if (position < 0)
                return false; // Do not allow negative position

            if (position + substring.Length > text.Length)
                return false; // The part of text in interest is too short
          
            return String.Equals(text.Substring(position, substring.Length), substring, comparisonType);
        }

        /// <summary>
        /// Replaces the selection that starts at currentPosition with textToBeAdded and puts the
        /// caret right after the inserted text. Example: "abcdef" with position 2, selection 2 and
        /// "X" added gives "abXef" with caret 3. Out-of-range input is repaired and logged rather
        /// than thrown, and the position is clamped into the range 0 to the text length.
        /// </summary>
        public static (string NewText, int NewCaretPosition) AddStringOnPosition(this string originalText, string textToBeAdded, int currentPosition, int selectionLength)
        {
            if (currentPosition < 0)
            {
                LogAddStringOnPositionProblemJustOnce($"currentPosition {currentPosition} is negative");
                currentPosition = 0;
            }

            if (selectionLength < 0)
            {
                LogAddStringOnPositionProblemJustOnce($"selectionLength {selectionLength} is negative");
                selectionLength = 0;
            }

            if (currentPosition > originalText.Length)
            {
                LogAddStringOnPositionProblemJustOnce($"currentPosition {currentPosition} is greater than text length {originalText.Length}");
                currentPosition = originalText.Length;
            }

            // An oversized selection, or one that runs past the end, is reset to zero rather than
            // trimmed, so the text is inserted without replacing anything.
            if (selectionLength > originalText.Length)
            {
                LogAddStringOnPositionProblemJustOnce($"selectionLength {selectionLength} is greater than text length {originalText.Length}");
                selectionLength = 0;
            }

            if (currentPosition + selectionLength > originalText.Length)
            {
                LogAddStringOnPositionProblemJustOnce($"currentPosition {currentPosition} + selectionLength {selectionLength} is greater than text length {originalText.Length}");
                selectionLength = 0;
            }

            string leftSideWithoutCharacterToBeRemoved = originalText.Substring(0, currentPosition);
            string rightSideTextAfterCharacterToBeRemoved = originalText.Substring(currentPosition + selectionLength);
            var newCharacterPosition = currentPosition + textToBeAdded.Length;

            var newText = leftSideWithoutCharacterToBeRemoved + textToBeAdded + rightSideTextAfterCharacterToBeRemoved;

            if (newCharacterPosition > newText.Length)
            {
                LogRemoveCharacterOnPositionJustOnce($"New position {newCharacterPosition} is greater than text length {newText.Length}.");
                newCharacterPosition = newText.Length;
            }
            
            return (newText, newCharacterPosition);
        }

        /// <summary>
        /// Behaves like backspace. With no selection it removes the character before the caret and
        /// moves the caret one place left; with a selection it removes the selected range and
        /// leaves the caret at its start. Example: "abc" with caret 2 gives "ac" with caret 1, and
        /// "abcd" with caret 1 and selection 2 gives "ad" with caret 1. Null or empty text comes
        /// back unchanged, with the caret as given.
        /// </summary>
        public static (string NewText, int NewCaretPosition) RemoveCharacterOnPosition(this string originalText, int currentPosition, int selectionLength)
        {
            if (originalText == null || originalText.Length == 0)
            {
                // Nothing to be removed
                return (originalText, currentPosition);
            }

            if (currentPosition < 0)
            {
                LogRemoveCharacterOnPositionJustOnce($"currentPosition {currentPosition} is negative");
                currentPosition = 0;
            }

            if (selectionLength < 0)
            {
                LogRemoveCharacterOnPositionJustOnce($"selectionLength {selectionLength} is negative");
                selectionLength = 0;
            }

            if (currentPosition > originalText.Length)
            {
                LogRemoveCharacterOnPositionJustOnce($"currentPosition {currentPosition} is greater than text length {originalText.Length}");
                currentPosition = originalText.Length;
            }

            if (selectionLength > originalText.Length)
            {
                LogRemoveCharacterOnPositionJustOnce($"selectionLength {selectionLength} is greater than text length {originalText.Length}");
                selectionLength = 0;
            }

            if (currentPosition + selectionLength > originalText.Length)
            {
                LogRemoveCharacterOnPositionJustOnce($"currentPosition {currentPosition} + selectionLength {selectionLength} is greater than text length {originalText.Length}");
                selectionLength = 0;
            }

            // Let's handle emoticons which has two characters (char.IsSurrogate is not enough here)
            var isSurrogatePairBeforePosition = currentPosition >= 2 && originalText.Length >= 2
                && char.IsLowSurrogate(originalText[currentPosition-1]) && char.IsHighSurrogate(originalText[currentPosition-2]);

            // Example: "a" followed by a two-unit emoji has length 3. With the caret at 3 and no
            // selection, indices 1 and 2 form a pair, so the range becomes position 1, length 2,
            // and both units are removed, leaving "a" with caret 1. With a selection, the range is
            // used as given.
            if (selectionLength == 0 && isSurrogatePairBeforePosition)
            {               
                currentPosition = currentPosition - 2;
                selectionLength = 2;
            }

            string text;
            int newCharacterPosition = currentPosition;

            if (selectionLength == 0)
            {
                // With the caret at the start and no selection, there is nothing before it to
                // remove.
                if (currentPosition == 0)
                {
                    text = originalText;
                }
                else
                {
                    text = originalText.Substring(0, currentPosition - 1) + originalText.Substring(currentPosition);

                    // Move position to the left if a character has been removed
                    newCharacterPosition -= 1;
                }
            }
            else
            {
                // Preserve selected text, remove it only after writing of new Morse code item
                text = originalText.Substring(0, currentPosition) + originalText.Substring(currentPosition + selectionLength);
            }

            if (newCharacterPosition > text.Length)
            {
                LogRemoveCharacterOnPositionJustOnce($"New position {newCharacterPosition} is greater than text length {text.Length}.");
                newCharacterPosition = text.Length;
            }

            return (text, newCharacterPosition);
        }

        private static void LogAddStringOnPositionProblemJustOnce(string message)
        {
            Services.Logger.LogErrorJustOnce(AddStringOnPositionProblem, $"AddStringOnPosition: {message})");
        }

        private static void LogRemoveCharacterOnPositionJustOnce(string message)
        {
            Services.Logger.LogErrorJustOnce(RemoveCharacterOnPositionProblem, $"RemoveCharacterOnPosition: {message}");
        }

        public static bool ContainsIgnoreCase(this string paragraph, string word, SpecialCasesHandling specialCasesHandling)
        {
            if (specialCasesHandling == SpecialCasesHandling.Turkish)
            {
                // In Turkish language, I and İ words are two completely different words.
                // In English, I is lowercased to "i", but in Turkish I is lowercased to "ı".

                paragraph = AnyIToLowercaseIWithDotForTurkishComparison(paragraph);
                word = AnyIToLowercaseIWithDotForTurkishComparison(word);
            }

            return CultureInfo.CurrentCulture.CompareInfo.IndexOf(paragraph, word, CompareOptions.IgnoreCase) >= 0;
        }

        private static string AnyIToLowercaseIWithDotForTurkishComparison(this string text)
        {
            return text
                .Replace('İ', 'i') // Lowercased already
                .Replace('I', 'i') // Like in English
                .Replace('ı', 'i'); // Lowercased already
        }


        /// <returns>
        /// Converts to proper case, TEST to Test
        /// </returns>
        public static string ToProperCase(this string s, SpecialCasesHandling specialCasesHandling = SpecialCasesHandling.None)
        {
            // Example: "tEST" becomes "Test", and a single character is only uppercased. Case
            // mapping uses the current culture, with the Turkish adjustments of ToUpperLocalized
            // and ToLowerLocalized.
            if (string.IsNullOrEmpty(s))
                return s;

            if (s.Length == 1)
                return s.ToUpperLocalized(specialCasesHandling);

            return s.Substring(0, 1).ToUpperLocalized(specialCasesHandling) + s.Substring(1).ToLowerLocalized(specialCasesHandling);
        }

        public static bool ContainsEllipsis(this string s)
        {
            return s?.Contains("…") ?? false;
        }

        public static string ReplaceEllipsisWithThreeDots(this string s)
        {
            return s?.Replace("…", "...");
        }

        /// <summary>
        /// White spaces are replaced with one normal space. New lines are preserved.
        /// </summary>
        public static string UnifyWhiteSpacesExceptForNewLines(this string text)
        {
            // Each whitespace character other than \n and \r becomes one space. Runs are not
            // merged, so a tab followed by a space gives two spaces.
            if (string.IsNullOrEmpty(text))
                return text;

            var stringBuilder = new StringBuilder(text.Length);

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];

                if (char.IsWhiteSpace(c) && !c.IsNewLine())
                {
                    stringBuilder.Append(" ");
                }
                else
                {
                    stringBuilder.Append(c);
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Any Unicode whitespace counts, including new lines; null or empty text gives false.
        /// </summary>
        public static bool ContainsWhiteSpaces(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];

                if (char.IsWhiteSpace(c))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Null input returns null.
        /// </summary>
        public static string UnifySlashes(this string text)
        {
            // Slash and backslash are the same, convert backslash into the slash - example is ".-|...|.-.-." and ".-\-...-\.-.-."
            // Source: https://morsecode.world/international/slashes.html
            return text?.Replace('|', '/').Replace('\\', '/');
        }

        /// <summary>
        /// string.ToUpper uses the current culture, so under a Turkish culture "i" becomes "İ";
        /// Turkish mode then maps İ back to I, giving the English-style capital.
        /// </summary>
        public static string ToUpperLocalized(this string text, SpecialCasesHandling specialCasesHandling)
        {
            string upper = text.ToUpper();

            if (specialCasesHandling == SpecialCasesHandling.Turkish)
            {
                upper = upper.Replace('İ', 'I');
            }

            return upper;
        }

        /// <summary>
        /// Mirrors ToUpperLocalized: under a Turkish culture "I" lowercases to "ı", which Turkish
        /// mode maps back to "i".
        /// </summary>
        public static string ToLowerLocalized(this string text, SpecialCasesHandling specialCasesHandling)
        {
            string lower = text.ToLower();

            if (specialCasesHandling == SpecialCasesHandling.Turkish)
            {
                lower = lower.Replace('ı', 'i');
            }

            return lower;
        }

        public static string TurkishToEnglishI(this string text)
        {
            return text.Replace('İ', 'I').Replace('ı', 'i');
        }

        /// <summary>
        /// Builds a CamelCase name from letters and digits. Example: "Žluťoučký kůň 2" has 15
        /// chars, so it is not cut; it loses its accents, is lowercased to "zlutoucky kun 2", and
        /// its words become "ZlutouckyKun2". Any other character is dropped without splitting a
        /// word, so "a-b" gives "Ab". The result can be empty when no character qualifies.
        /// </summary>
        public static string ToSuggestedFileName(this string text, int maximumCharacters = 16)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            if (text.Length > maximumCharacters)
            {
                // The cut counts UTF-16 units of the original text, before diacritics are removed,
                // and may split a surrogate pair; the next step removes the leftover half.
                text = text.Substring(0, maximumCharacters);
                text = RemoveInvalidUnicodeCodePoints(text);
            }

            text = text.RemoveDiacritics().ToLowerInvariant();

            text = text + " "; // For reaching the end of the string

            var builder = new StringBuilder();
            var currentWord = new StringBuilder();

            foreach (var character in text)
            {
                if (char.IsWhiteSpace(character))
                {
                    if (currentWord.Length == 0)
                        continue;

                    builder.Append(currentWord.ToString().ToProperCase());
                    currentWord.Clear();
                    continue;
                }

                // Only ASCII a to z and 0 to 9 are kept. The earlier diacritics removal and
                // lowercasing let accented and uppercase Latin letters through in their plain
                // forms.
                if ((character >= 'a' && character <= 'z')
                    || (character >= '0' && character <= '9'))
                {
                    currentWord.Append(character);
                }
            }

            return builder.ToString();
        }
    }
}
