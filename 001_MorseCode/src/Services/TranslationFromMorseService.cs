/*
 * Turns Morse text into plain text by scanning left to right. At each position it takes the first
 * code in a cached, priority-ordered array that matches there and is followed by a separator, a
 * newline or the end of text. The cache is built lazily from the enabled entries of MorseCodesList
 * and is dropped when the list, the character separator or the Wabun mode changes. Paired
 * opening/closing meanings, Wabun switch codes and sentence-start capitalization keep state across
 * positions. The optional before/after transformations are chained with the scan's result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MorseCode.Models;

namespace MorseCode.Services
{
    public class TranslationFromMorseService : ITranslationService
    {
        /// <summary>
        /// Emitted once for a stretch that matches no code; that stretch runs to the next
        /// separator, newline or end of text.
        /// </summary>
        public string UnknownCharacter { get; } = "?";
        /// <summary>
        /// The cached codes are prepared with this separator through ChangeMorseCodesDelimiter, so
        /// a change must also drop the cache. Assigning the current value does nothing.
        /// </summary>
        public string CharacterSeparator
        {
            get => characterSeparator;
            set
            {
                if (characterSeparator != value)
                {
                    characterSeparator = value;
                    SeparatorsUpdated();
                    InvalidateOrderedListOfCodesForTranslation();
                }
            }
        }
        /// <summary>
        /// Only the normalization flags depend on this value. The cache is built without it, so the
        /// cache is kept.
        /// </summary>
        public string WordsSeparator
        {
            get => wordsSeparator;
            set
            {
                if (wordsSeparator != value)
                {
                    wordsSeparator = value;
                    SeparatorsUpdated();
                }
            }
        }
        /// <summary>
        /// Has no setter and starts true, so the newline branch in Translate always applies.
        /// </summary>
        public bool PreserveNewLines { get; } = true;
        public SpecialCasesHandling SpecialCasesHandling { get; set; }
        /// <summary>
        /// Its TranslatedText replaces the input, and its result is later combined with the scan's
        /// result through ChainTranslationResults.
        /// </summary>
        public Func<string, TranslationResult> TransformationBeforeTranslation { get; set; }
        public Func<string, TranslationResult> TransformationAfterTranslation { get; set; }
        /// <summary>
        /// Only reassigning the property drops the cache. Changing the list's contents in place
        /// leaves the old ordered array in use.
        /// </summary>
        public List<MorseCodeItem> MorseCodesList
        {
            get => morseCodesList;
            set
            {
                morseCodesList = value;
                InvalidateOrderedListOfCodesForTranslation();
            }
        }

        private List<MorseCodeItem> morseCodesList;
        /// <summary>
        /// After a code whose single-character meaning is one of these, the next letter is
        /// capitalized.
        /// </summary>
        private char[] sentenceDividers = { '.', '!', '?' };
        /// <summary>
        /// null means it must be rebuilt before use; otherwise it holds the enabled codes in
        /// match-priority order.
        /// </summary>
        private MorseCodeItem[] morseCodesForTranslation;
        private string characterSeparator = "/";
        public string wordsSeparator = "//";
        /// <summary>
        /// Persists between calls, but Translate resets it to international at its start.
        /// </summary>
        private bool isInJapaneseWabunMode;
        /// <summary>
        /// These flags are set only in SeparatorsUpdated, so they hold their default false until a
        /// separator property receives a different value.
        /// </summary>
        private bool separatorsContainSpaces;
        private bool separatorsContainSlashes;
        /// <summary>
        /// Rebuilt on every Translate, so the opened state of paired characters never carries over
        /// between calls.
        /// </summary>
        private List<AlternatingCharacters> alternatingCharacters;

        private bool IsSentenceDivider(char character)
        {
            return sentenceDividers.Contains(character);
        }

        /// <summary>
        /// Also accepts Unicode separator characters, not only char.IsWhiteSpace ones.
        /// </summary>
        private bool IsWhitespace(char character)
        {
            return char.IsWhiteSpace(character) || char.IsSeparator(character);
        }

        private void SeparatorsUpdated()
        {
            separatorsContainSlashes = CharacterSeparator.Contains("/") || WordsSeparator.Contains("/");
            separatorsContainSpaces = CharacterSeparator.ContainsWhiteSpaces() || WordsSeparator.ContainsWhiteSpaces();
        }

        private void InvalidateOrderedListOfCodesForTranslation()
        {
            morseCodesForTranslation = null;
        }

        /// <summary>
        /// Does nothing while a cache exists. Callers that need a rebuild call
        /// InvalidateOrderedListOfCodesForTranslation first.
        /// </summary>
        private void InitListOfCodesForTranslation()
        {
            if (morseCodesForTranslation != null)
                return;

            IEnumerable<MorseCodeItem> codes = MorseCodesList.Where(item => item.EnabledForTranslatorFromMorse);
            morseCodesForTranslation = OrderMorseCodes(codes).ToArray();
            morseCodesForTranslation.ChangeMorseCodesDelimiter(CharacterSeparator);
        }

        /// <summary>
        /// Order is priority, because TryFindCodeOnPosition takes the first match. A larger
        /// NumberOfCodesInMorseCode goes first. When the full list holds any Wabun code, the
        /// current mode's group comes before the other group. The sort is stable, so ties keep list
        /// order.
        /// </summary>
        private IEnumerable<MorseCodeItem> OrderMorseCodes(IEnumerable<MorseCodeItem> codes)
        {
            if (!MorseCodesList.Any(code => code.IsJapaneseWabun))
            {
                return codes.OrderByDescending(item => item.NumberOfCodesInMorseCode);
            }
            if (isInJapaneseWabunMode)
            {
                return codes
                    .OrderByDescending(item => item.IsJapaneseWabun)
                    .ThenByDescending(item => item.NumberOfCodesInMorseCode);
            }
            else
            {
                return codes
                    .OrderByDescending(item => !item.IsJapaneseWabun)
                    .ThenByDescending(item => item.NumberOfCodesInMorseCode);
            }
        }

        public TranslationResult Translate(string text)
        {
            // MorseCodesList must be assigned before translating. Empty or null text comes back
            // unchanged.
            if (MorseCodesList == null)
                throw new NullReferenceException("The MorseCodesList property must be set and populated first.");
            if (string.IsNullOrEmpty(text))
                return new TranslationResult { TranslatedText = text };

            // Each call starts in international mode, whatever mode a Wabun switch left from the
            // previous call.
            JapaneseSwitchToInternationalMorseCode();

            TranslationResult textBeforeTranlation = null;
            if (TransformationBeforeTranslation != null)
            {
                textBeforeTranlation = TransformationBeforeTranslation(text);
                text = textBeforeTranlation.TranslatedText;
            }
            if (separatorsContainSpaces)
            {
                // Collapses whitespace runs so that spacing of any width matches a separator made
                // of spaces, while newlines survive for the newline branch below.
                text = text.UnifyWhiteSpacesExceptForNewLines();
            }

            if (separatorsContainSlashes)
            {
                text = MorseCode.StringExtensions.UnifySlashes(text);
            }

            // Runs after normalization and before the loop. The paired-character table is derived
            // from the ordered cache, so it is rebuilt second.
            InitListOfCodesForTranslation();
            BuildAlternatingCharactersTable();

            TranslationResultBuilder builder = new TranslationResultBuilder();
            int characterIndex = 0;
            // The scan starts as if at the start of a sentence and of a word.
            bool capitalizeFirstLetter = true;
            bool lastCharacterWasWhiteSpace = true;

            while (characterIndex < text.Length)
            {
                // A newline is copied through and starts a new sentence and word.
                if (PreserveNewLines && text[characterIndex].IsNewLine())
                {
                    builder.AppendTranslation(text[characterIndex], 1);
                    ++characterIndex;
                    capitalizeFirstLetter = true;
                    lastCharacterWasWhiteSpace = true;
                    continue;
                }
                // When no separator contains spaces, whitespace carries no meaning. It is consumed
                // without output, but the builder still counts it as original text.
                if (!separatorsContainSpaces && char.IsWhiteSpace(text[characterIndex]))
                {
                    builder.SkipCharsInOriginalText(1);
                    ++characterIndex;
                    continue;
                }
                // The word separator is tested before the character separator because, by default,
                // "//" begins with "/". For "..//.-" at index 2, "//" matches, a space is emitted
                // and the scan moves to index 4.
                if (text.HasSubstringOnPosition(wordsSeparator, characterIndex, StringComparison.Ordinal))
                {
                    builder.AppendTranslation(' ', wordsSeparator.Length);
                    characterIndex += wordsSeparator.Length;
                    lastCharacterWasWhiteSpace = true;
                    continue;
                }
                // A character separator produces no output.
                if (text.HasSubstringOnPosition(CharacterSeparator, characterIndex, StringComparison.Ordinal))
                {
                    characterIndex += CharacterSeparator.Length;
                    builder.SkipCharsInOriginalText(CharacterSeparator.Length);
                    continue;
                }
                // lastCharacterWasWhiteSpace tells WholeWordOnly codes whether a word may begin
                // here.
                MorseCodeItem foundCode = TryFindCodeOnPosition(text, characterIndex, lastCharacterWasWhiteSpace);
                int lengthOfTextInMorse;
                if (foundCode != null)
                {
                    lengthOfTextInMorse = foundCode.MorseCode.Length;
                }
                else
                {
                    // With no matching code, the stretch up to the next boundary is consumed as
                    // one unknown character. "..x./.-" gives "?" for "..x." and then the code
                    // after '/'. The "?" takes up the pending capitalization, so a following "a"
                    // stays lowercase.
                    int endOfNextChar = IndexOfCharacterSeparator(text, characterIndex);
                    if (endOfNextChar < 0)
                        endOfNextChar = text.Length;
                    lengthOfTextInMorse = endOfNextChar - characterIndex;
                }
                characterIndex += lengthOfTextInMorse;

                string translatedText = foundCode?.Meaning ?? UnknownCharacter;
                // A paired meaning that is currently open is emitted in its closing form. The
                // first occurrence gives the opening form and marks it open; the next gives the
                // closing form and marks it closed.
                if (foundCode != null && !string.IsNullOrEmpty(foundCode.MeaningClosingForm) && IsCharacterOpened(translatedText))
                {
                    translatedText = foundCode.MeaningClosingForm;
                }
                // Wabun switch codes emit nothing. They rebuild the cache immediately, so the next
                // lookup already uses the new order.
                if (HandleSpecialJapaneseCodes(foundCode))
                {
                    translatedText = string.Empty;
                }
                UpdateCharacterOpenedStatus(translatedText);
                bool isWhiteSpace = false;
                bool isSentenceDivider = false;
                // Only single-character meanings change word and sentence state. Multi-character
                // and unknown results leave it as it was, and punctuation counts as a word start.
                if ((foundCode?.Meaning != null) && (foundCode.Meaning.Length == 1))
                {
                    char c = foundCode.Meaning[0];
                    isWhiteSpace = IsWhitespace(c);
                    lastCharacterWasWhiteSpace = isWhiteSpace || char.IsPunctuation(c);
                    isSentenceDivider = IsSentenceDivider(c);
                    if (isSentenceDivider)
                        capitalizeFirstLetter = true;
                }
                bool isEmpty = string.IsNullOrEmpty(translatedText);
                string translationWithoutCapitalization = translatedText;
                // Pads the meaning so that it stands as its own word. A leading space is added
                // unless whitespace or punctuation came before, and a trailing space unless a word
                // ends right after the code.
                if ((foundCode != null) && foundCode.MakeWholeWord)
                {
                    if (!lastCharacterWasWhiteSpace)
                    {
                        translationWithoutCapitalization = " " + translationWithoutCapitalization;
                    }
                    if (!IsEndOfWord(text, characterIndex))
                    {
                        translationWithoutCapitalization += " ";
                    }
                }
                // The text is kept exactly as is, and any pending capitalization is dropped.
                if (foundCode?.DoNotChangeLettersCase ?? false)
                {
                    builder.AppendTranslation(translationWithoutCapitalization, lengthOfTextInMorse);
                    capitalizeFirstLetter = false;
                }
                else if (capitalizeFirstLetter && !isWhiteSpace && !isSentenceDivider && !isEmpty)
                {
                    AppendTranslatedTextWithUppercaseFirstLetter(builder, translationWithoutCapitalization,
                        lengthOfTextInMorse);
                    capitalizeFirstLetter = false;
                }
                else
                {
                    builder.AppendTranslation(translationWithoutCapitalization.ToLowerLocalized(SpecialCasesHandling),
                        lengthOfTextInMorse);
                }
            }

            TranslationResult result = builder.GetTranslation();
            if (textBeforeTranlation != null)
            {
                // The pre-transformation result comes first in the chain, and the
                // post-transformation result is chained after the scan's result.
                result = TranslationResult.ChainTranslationResults(textBeforeTranlation, result);
            }
            if (TransformationAfterTranslation != null)
            {
                TranslationResult afterTransformation = TransformationAfterTranslation(result.TranslatedText);
                result = TranslationResult.ChainTranslationResults(result, afterTransformation);
            }
            return result;
        }

        private MorseCodeItem TryFindCodeOnPosition(string text, int position, bool isBeginningOfWordOnPosition)
        {
            // The first code in priority order that fits wins.
            return morseCodesForTranslation.FirstOrDefault(code => TextOnPositionCorrespondsToCode(text, position, code, isBeginningOfWordOnPosition));
        }

        /// <summary>
        /// A code fits when it appears exactly at position and ends at a boundary, and, if
        /// WholeWordOnly, only where a word may begin and end. For ".-/-..." at 0, ".-" fits
        /// because '/' follows it. "." is rejected because '-' follows it, which keeps shorter
        /// codes from matching as prefixes.
        /// </summary>
        private bool TextOnPositionCorrespondsToCode(string text, int position,
            MorseCodeItem code, bool isBeginningOfWordOnPosition)
        {
            if (code.WholeWordOnly && !isBeginningOfWordOnPosition)
            {
                return false;
            }
            if (!text.HasSubstringOnPosition(code.MorseCode, position, StringComparison.Ordinal))
            {
                return false;
            }
            int textAfterCode = position + code.MorseCode.Length;
            if (!separatorsContainSpaces)
            {
                // Shift to first character that is not white-space
                while (IsWhitespaceButNotNewLine(text, textAfterCode))
                {
                    ++textAfterCode;
                }
            }
            if (code.WholeWordOnly)
            {
                return IsEndOfWord(text, textAfterCode);
            }
            return IsEndOfCode(text, textAfterCode);
        }

        private bool IsWhitespaceButNotNewLine(string text, int position)
        {
            if (position >= text.Length)
                return false;
            char x = text[position];
            return char.IsWhiteSpace(x) && (x != '\n') && (x != '\r');
        }

        /// <summary>
        /// The end of text counts as a boundary.
        /// </summary>
        private bool IsEndOfCode(string text, int position)
        {
            if (position >= text.Length)
                return true;

            return text.HasSubstringOnPosition(CharacterSeparator, position,
                       StringComparison.Ordinal)
                   || text.HasSubstringOnPosition(WordsSeparator, position,
                       StringComparison.Ordinal)
                   || (text[position].IsNewLine());
        }

        /// <summary>
        /// True at the end of text, at a word separator or at a newline. Also true at a character
        /// boundary when the code found one character further on has a meaning starting with
        /// whitespace, a separator or punctuation.
        /// </summary>
        private bool IsEndOfWord(string text, int position)
        {
            if (position >= text.Length)
                return true;

            if (text.HasSubstringOnPosition(WordsSeparator, position,
                StringComparison.Ordinal) || (text[position].IsNewLine()))
            {
                return true;
            }

            if (IsEndOfCode(text, position))
            {
                MorseCodeItem nextCode = TryFindCodeOnPosition(text, position + 1, false);
                if ((nextCode != null) && (nextCode.Meaning.Length >= 1))
                {
                    char nextCharacter = nextCode.Meaning[0];
                    if (char.IsWhiteSpace(nextCharacter) || char.IsSeparator(nextCharacter) ||
                        char.IsPunctuation(nextCharacter))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the earliest of four boundaries, or -1 when there is none. For ".-x/..\n" from
        /// 0, '/' at 3 beats the newline at 6.
        /// </summary>
        private int IndexOfCharacterSeparator(string text, int startPosition)
        {
            int indexCharSeparator = text.IndexOf(CharacterSeparator, startPosition, StringComparison.Ordinal);
            int indexWordSeparator = text.IndexOf(WordsSeparator, startPosition, StringComparison.Ordinal);
            int indexNewLine = text.IndexOf('\n', startPosition);
            int indexCarriageReturn = text.IndexOf('\r', startPosition);
            int lowerPosition = GetLowerOfPositiveStringIndexes(indexCharSeparator, indexWordSeparator);
            lowerPosition = GetLowerOfPositiveStringIndexes(lowerPosition, indexNewLine);
            lowerPosition = GetLowerOfPositiveStringIndexes(lowerPosition, indexCarriageReturn);
            return lowerPosition;
        }

        /// <summary>
        /// Negative means not found. (-1, 5) gives 5, (3, 5) gives 3, and -1 comes back only when
        /// both are negative.
        /// </summary>
        private int GetLowerOfPositiveStringIndexes(int index1, int index2)
        {
            if (index1 < 0)
                return index2;
            if (index2 < 0)
                return index1;
            if (index1 < index2)
                return index1;
            return index2;
        }

        private void AppendTranslatedTextWithUppercaseFirstLetter(TranslationResultBuilder builder, string translatedText, int originalTextLength)
        {
            // Empty text emits nothing but still consumes the original characters in the builder.
            if (String.IsNullOrEmpty(translatedText))
            {
                builder.SkipCharsInOriginalText(originalTextLength);
                return;
            }
            builder.AppendTranslation(translatedText.ToProperCase(SpecialCasesHandling) , originalTextLength);
        }

        private void BuildAlternatingCharactersTable()
        {
            // New objects are created on each call, so every pair starts closed.
            alternatingCharacters = morseCodesForTranslation
                .Where(code => !string.IsNullOrEmpty(code.MeaningClosingForm))
                .Select(code => new AlternatingCharacters(code.Meaning, code.MeaningClosingForm))
                .ToList();
        }

        private bool IsCharacterOpened(string character)
        {
            if ((alternatingCharacters == null) || (alternatingCharacters.Count == 0))
                return false;
            // Matching either form means a pair that is open reports true for both its opening and
            // closing text.
            return alternatingCharacters.Any(chr =>
                chr.IsOpened && ((chr.OpeningMeaning == character) || (chr.ClosingMeaning == character)));
        }

        private void UpdateCharacterOpenedStatus(string character)
        {
            if ((alternatingCharacters == null) || (alternatingCharacters.Count == 0))
                return;
            foreach (AlternatingCharacters item in alternatingCharacters)
            {
                // Text equal to the opening form opens the pair, and text equal to the closing
                // form closes it.
                if (character == item.OpeningMeaning)
                    item.IsOpened = true;
                if (character == item.ClosingMeaning)
                    item.IsOpened = false;
            }
        }

        private class AlternatingCharacters
        {
            public string OpeningMeaning { get; private set; }
            public string ClosingMeaning { get; private set; }
            public bool IsOpened { get; set; }

            public AlternatingCharacters(string openingMeaning, string closingMeaning)
            {
                OpeningMeaning = openingMeaning;
                ClosingMeaning = closingMeaning;
            }
        }

        /// <summary>
        /// Looks only at the first numberOfCharactersForTesting characters, 100 by default, and
        /// counts slashes and plain spaces. Any other character besides dot, dash, whitespace or
        /// surrogates means NotMorseCode. ".-/-.../" gives Slash, ".- -..." gives Space, and ".-.-"
        /// has a 0–0 tie and gives Unknown. Tabs and other whitespace pass the check but are not
        /// counted.
        /// </summary>
        public DeterminedMorseCodeSeparator DetermineMorseCodeSeparator(string morseCode, 
            int numberOfCharactersForTesting = 100)
        {
            if (string.IsNullOrWhiteSpace(morseCode))
                return DeterminedMorseCodeSeparator.Unknown;
            
            int numOfSpaces = 0;
            int numOfSlashes = 0;
            int maximumOfCharactersToTest = Math.Min(morseCode.Length, numberOfCharactersForTesting);
            for (int i = 0; i < maximumOfCharactersToTest; i++)
            {
                char c = morseCode[i];
                if (c == '/')
                {
                    ++numOfSlashes;
                    continue;
                }
                if (c == ' ')
                {
                    ++numOfSpaces;
                    continue;
                }
                if ((c != '.') && (c != '-') && (!IsWhitespace(c)) && !char.IsSurrogate(c))
                {
                    return DeterminedMorseCodeSeparator.NotMorseCode;
                }
            }
            if (numOfSlashes == numOfSpaces)
                return DeterminedMorseCodeSeparator.Unknown;
            if (numOfSlashes > numOfSpaces)
                return DeterminedMorseCodeSeparator.Slash;
            return DeterminedMorseCodeSeparator.Space;
        }

        /// <summary>
        /// Returns true only for the two switch codes, and Translate then blanks their output.
        /// </summary>
        public bool HandleSpecialJapaneseCodes(MorseCodeItem codeBeforeItIsAdded)
        {
            if (codeBeforeItIsAdded == null)
                return false;

            switch (codeBeforeItIsAdded.SpecialMeaning)
            {
                case Models.MorseCodeSpecialMeaning.SwitchFromInternationalToWabun:
                    JapaneseSwitchToWabun();
                    return true;
                case Models.MorseCodeSpecialMeaning.SwitchFromWabunToInternational:
                    JapaneseSwitchToInternationalMorseCode();
                    return true;
                default:
                    return false;
            }
        }

        private void JapaneseSwitchToWabun()
        {
            // Repeated switches to the current mode are ignored. An actual switch rebuilds the
            // cache at once so the new order applies from the next position.
            if (isInJapaneseWabunMode)
                return;
            isInJapaneseWabunMode = true;
            InvalidateOrderedListOfCodesForTranslation();
            InitListOfCodesForTranslation();
        }

        private void JapaneseSwitchToInternationalMorseCode()
        {
            if (!isInJapaneseWabunMode)
                return;
            isInJapaneseWabunMode = false;
            InvalidateOrderedListOfCodesForTranslation();
            InitListOfCodesForTranslation();
        }
    }
}
