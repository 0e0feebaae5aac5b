/*
 * Provides string helpers for case conversion, accent stripping, matching at a fixed position and
 * collapsing runs of whitespace or slashes. The casing helpers can strip diacritics through
 * RemoveDiacritics before converting, and ToProperCase is built on both casing helpers. The
 * collapsing helpers share one pattern: copy into a buffer the size of the input and track whether
 * the last character written belonged to a run.
 */
using System;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace MorseCode.Services
{
    /// <summary>
    /// String helpers shared by the Morse translators and the word generator. Localized casing uses
    /// the culture that LanguageSelectorService gives.
    /// </summary>
    public static class StringExtensions
    {
        public static string ToLowerLocalized(this string s, SpecialCasesHandling specialCasesHandling)
        {
            // With IgnoreAccents the accents are removed before casing, so "É" lowers to "e"
            // rather than "é". Casing follows the current culture's rules, not the invariant ones.
            if (specialCasesHandling == SpecialCasesHandling.IgnoreAccents)
            {
                s = s.RemoveDiacritics();
            }
            return s.ToLower(LanguageSelectorService.GetCurrentCulture());
        }

        public static string ToUpperLocalized(this string s, SpecialCasesHandling specialCasesHandling)
        {
            if (specialCasesHandling == SpecialCasesHandling.IgnoreAccents)
            {
                s = s.RemoveDiacritics();
            }
            return s.ToUpper(LanguageSelectorService.GetCurrentCulture());
        }

        /// <summary>
        /// FormD splits a letter such as "é" into "e" plus a combining accent, which is a
        /// NonSpacingMark that the loop drops; FormC then recomposes the rest. "Příliš" becomes
        /// "Prilis", while letters with no decomposition, such as "ł", stay unchanged.
        /// </summary>
        public static string RemoveDiacritics(this string s)
        {
            var normalizedString = s.Normalize(NormalizationForm.FormD);
            StringBuilder stringBuilder = new StringBuilder();

            for (int i = 0; i < normalizedString.Length; i++)
            {
                char c = normalizedString[i];
                if (char.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                    stringBuilder.Append(c);
            }

            return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }

        public static bool HasSubstringOnPosition(this string s, string substring, int position, StringComparison stringComparison)
        {
            // IndexOf throws when the count runs past the end, so that case is rejected first. The
            // search covers only substring.Length characters from position, so the only possible
            // hit is at position itself.
            if (position + substring.Length > s.Length)
                return false;
            return s.IndexOf(substring, position, substring.Length, stringComparison) == position;
        }

        public static string UnifyWhiteSpaces(this string s)
        {
            // The output is never longer than the input, so an input-sized buffer is enough. Each
            // run of whitespace becomes one space and nothing is trimmed: " a\t\n b " gives " a b
            // ".
            char[] chars = new char[s.Length];
            int charsIndex = 0;
            bool lastCharIsSpace = false;
            for (int i = 0; i < s.Length; i++)
            {
                if (!char.IsWhiteSpace(s[i]))
                {
                    chars[charsIndex++] = s[i];
                    lastCharIsSpace = false;
                }
                else if (!lastCharIsSpace)
                {
                    chars[charsIndex++] = ' ';
                    lastCharIsSpace = true;
                }
            }
            return new string(chars, 0, charsIndex);
        }

        public static string UnifyWhiteSpacesExceptForNewLines(this string s)
        {
            char[] chars = new char[s.Length];
            int charsIndex = 0;
            bool lastCharIsSpace = false;
            for (int i = 0; i < s.Length; i++)
            {
                if (!char.IsWhiteSpace(s[i]))
                {
                    chars[charsIndex++] = s[i];
                    lastCharIsSpace = false;
                }
                else if (!lastCharIsSpace)
                {
                    // The first whitespace character of a run decides what is kept. A newline
                    // stays as itself and anything else becomes a space. The rest of the run,
                    // later newlines included, is dropped.
                    if (CharExtensions.IsNewLine(s[i]))
                    {
                        chars[charsIndex++] = s[i];
                        lastCharIsSpace = true;
                    }
                    else
                    {
                        chars[charsIndex++] = ' ';
                        lastCharIsSpace = true;
                    }
                }
            }
            return new string(chars, 0, charsIndex);
        }

        public static string UnifySlashes(this string s)
        {
            char[] chars = new char[s.Length];
            int charsIndex = 0;
            bool lastCharIsSlash = false;
            for (int i = 0; i < s.Length; i++)
            {
                // Only '/' runs collapse: "..//.-///-" gives "../.-/-".
                if (s[i] != '/')
                {
                    chars[charsIndex++] = s[i];
                    lastCharIsSlash = false;
                }
                else if (!lastCharIsSlash)
                {
                    chars[charsIndex++] = '/';
                    lastCharIsSlash = true;
                }
            }
            return new string(chars, 0, charsIndex);
        }

        public static string ToProperCase(this string text, SpecialCasesHandling specialCasesHandling)
        {
            // null and "" both give an empty string.
            if ((text == null) || (text == string.Empty))
                return string.Empty;

            // The whole text is lowered first, so only the first character ends up uppercase:
            // "hELLO" gives "Hello".
            string properCase = text.ToLowerLocalized(specialCasesHandling);
            return properCase.Substring(0, 1).ToUpperLocalized(specialCasesHandling) + properCase.Substring(1);
        }

        public static string EscapeQuotes(this string s)
        {
            // Each double quote is doubled: say "hi" becomes say ""hi"".
            return s.Replace(@"""", @"""""");
        }

        public static bool ContainsWhiteSpaces(this String str)
        {
            // Any char.IsWhiteSpace character counts, tabs and newlines included.
            return str.Any(x => char.IsWhiteSpace(x));
        }
    }
}
