/*
 * Translates plain text into Morse code using the configured list of items. The usable items are
 * cached in an array, filtered and sorted longest meaning first, with their inner delimiter
 * rewritten to CharacterSeparator; setting the list or the separator clears that cache. Translate
 * walks the text and at each position takes the first cached item whose meaning matches, retrying
 * without diacritics if allowed. It writes character separators between codes, word separators for
 * spaces and around whole-word codes, and Wabun switch codes, all through a builder that records
 * which input characters each output came from. Optional transformations run before and after, and
 * their results are chained so positions still map back to the original text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MorseCode.Models;

namespace MorseCode.Services
{
    public class TranslationToMorseService : ITranslationService
    {
        private string unknownCharacter = "?";
        private string characterSeparator = "/";
        private List<MorseCodeItem> morseCodesList;
        /// <summary>
        /// Null means the cache must be rebuilt on the next Translate.
        /// </summary>
        private MorseCodeItem[] morseCodesForTranslation = null;
        /// <summary>
        /// Reset at the start of each Translate; true once the switch-to-Wabun code has been
        /// written.
        /// </summary>
        private bool isInJapaneseWabunMode = false;

        public string UnknownCharacter
        {
            get => unknownCharacter;
        }
        public string CharacterSeparator
        {
            get => characterSeparator;
            // Only a real change clears the cache, because the old separator is already written
            // into the cached codes.
            set
            {
                if (characterSeparator != value)
                {
                    characterSeparator = value;
                    InvalidateOrderedListOfCodesForTranslation();
                }
            }
        }
        /// <summary>
        /// Not part of the cache, so changing it needs no invalidation.
        /// </summary>
        public string WordsSeparator { get; set; } = "//";
        public RemoveDiacriticsOption RemoveDiacriticsOption { get; set; } = RemoveDiacriticsOption.RemoveIfLetterIsNotFound;
        public bool PreserveNewLines { get; } = true;
        public Func<string, TranslationResult> TransformationBeforeTranslation { get; set; }
        public Func<string, TranslationResult> TransformationAfterTranslation { get; set; }

        public List<MorseCodeItem> MorseCodesList
        {
            get => morseCodesList;
            // Any assignment clears the cache, even of the same list; changing the list's contents
            // without reassigning it leaves the old cache in use.
            set
            {
                morseCodesList = value;
                InvalidateOrderedListOfCodesForTranslation();
            }
        }

        private void InvalidateOrderedListOfCodesForTranslation()
        {
            morseCodesForTranslation = null;
        }

        /// <summary>
        /// Builds the cache lazily and only once until it is invalidated.
        /// </summary>
        private void InitListOfCodesForTranslation()
        {
            if (morseCodesForTranslation != null)
            {
                return;
            }

            // Sorting by descending meaning length makes FirstOrDefault prefer longer matches,
            // e.g. a two-letter meaning "CH" wins over "C" at the same position; items of equal
            // length keep their list order.
            morseCodesForTranslation = MorseCodesList
                .Where(item => item.EnabledForTranslatorToMorse)
                .OrderByDescending(item => item.Meaning.Length)
                .ToArray();
            morseCodesForTranslation.ChangeMorseCodesDelimiter(CharacterSeparator);
        }

        public TranslationResult Translate(string text)
        {
            // Checked before the empty-text shortcut, so an unset list fails even for empty input.
            if (MorseCodesList == null)
            {
                throw new NullReferenceException("The MorseCodesList property must be set and populated first.");
            }

            // Null or empty text is returned as is, without running either transformation.
            if (string.IsNullOrEmpty(text))
            {
                return new TranslationResult { TranslatedText = text };
            }

            // Kept so the final result can be chained back to the text before transformation.
            TranslationResult lastTransformation = null;
            if (TransformationBeforeTranslation != null)
            {
                lastTransformation = TransformationBeforeTranslation(text);
                text = lastTransformation.TranslatedText;
            }

            InitListOfCodesForTranslation();
            isInJapaneseWabunMode = false;

            var translationBuilder = new TranslationResultBuilder();

            int index = 0;
            bool lastCharWasMorseCode = false;
            // Starts true so no word separator is inserted before the first code.
            bool lastMorseCodeWasWordSeparator = true;
            bool currentCodeNeedsToStartNewWord = false;
            while (index < text.Length)
            {
                // Process line breaks
                if (PreserveNewLines && text[index].IsNewLine())
                {
                    // A line break is copied through as one output character and clears the flags,
                    // so the next code starts without any separator.
                    translationBuilder.AppendTranslation(text[index], 1);
                    lastCharWasMorseCode = false;
                    lastMorseCodeWasWordSeparator = true;
                    index++;
                    continue;
                }

                // Process spaces
                if (char.IsWhiteSpace(text[index]))
                {
                    // Each whitespace character yields its own separator, so two spaces with the
                    // default give "////".
                    translationBuilder.AppendTranslation(WordsSeparator, 1);
                    lastCharWasMorseCode = false;
                    lastMorseCodeWasWordSeparator = true;
                    index++;
                    continue;
                }

                // Process other characters
                MorseCodeItem translatedCharacter = TranslateCharactersOnPosition(text, index);
                // Unmatched text is written as UnknownCharacter, "?".
                string morseCode = translatedCharacter?.MorseCode ?? UnknownCharacter;
                // This number can be more than 1 if a character from higher Unicode planes is encountered, or a ligature of multiple letters.
                int bytesOccupiedByTranslatedCharacter = translatedCharacter != null ?
                    translatedCharacter.Meaning.Length : NumberOfBytesForCharOnPosition(text, index);

                // The flag on the right still holds the value set at the end of the previous
                // iteration, i.e. whether the previous code was a whole word.
                bool translatedCharacterMakesWholeWord = translatedCharacter != null && translatedCharacter.MakeWholeWord;
                // A word separator is needed when output does not already end in one, either this
                // code or the previous one is a whole word, and this code does not itself begin
                // with a word-separator code.
                currentCodeNeedsToStartNewWord = !lastMorseCodeWasWordSeparator &&
                    (translatedCharacterMakesWholeWord || currentCodeNeedsToStartNewWord) &&
                    !MorseCodeIsWordSeparator(GetFirstMorseCode(morseCode));
                if (currentCodeNeedsToStartNewWord)
                {
                    // The inserted separator stands for no input character, so it is not recorded
                    // in the index map.
                    translationBuilder.AppendTranslationWithoutAddingIndicesToMap(WordsSeparator);
                    lastMorseCodeWasWordSeparator = true;
                    lastCharWasMorseCode = false;
                }

                // Skipped right after a word separator, since the flag was cleared above, so "//"
                // is never followed by "/".
                if (lastCharWasMorseCode)
                {
                    translationBuilder.AppendTranslationWithoutAddingIndicesToMap(CharacterSeparator);
                }

                // Any Wabun switch code goes after the character separator and before the code it
                // precedes.
                HandleJapaneseModes(translatedCharacter, translationBuilder);
                translationBuilder.AppendTranslation(morseCode, bytesOccupiedByTranslatedCharacter);

                index += bytesOccupiedByTranslatedCharacter;
                lastCharWasMorseCode = true;
                // An item with an empty code leaves the word-separator state as it was.
                if (!string.IsNullOrEmpty(morseCode))
                {
                    lastMorseCodeWasWordSeparator = MorseCodeIsWordSeparator(GetLastMorseCode(morseCode));
                }

                // At the end of the text the flag is not set, so no trailing word separator is
                // added.
                bool isLastCharacterInTextToTranslate = index > text.Length - 1;
                currentCodeNeedsToStartNewWord = translatedCharacterMakesWholeWord && !lastMorseCodeWasWordSeparator && !isLastCharacterInTextToTranslate;
            }

            var translationResult = translationBuilder.GetTranslation();

            if (lastTransformation != null)
            {
                // Chaining maps the result back to the text before
                // TransformationBeforeTranslation.
                translationResult = TranslationResult.ChainTranslationResults(lastTransformation, translationResult);
            }
            if (TransformationAfterTranslation != null)
            {
                // The post-processing sees only the translated text; its mapping is chained onto
                // the translation's.
                var postProcessResult = TransformationAfterTranslation(translationResult.TranslatedText);
                translationResult = TranslationResult.ChainTranslationResults(translationResult, postProcessResult);
            }

            return translationResult;
        }

        /// <summary>
        /// Returns the part before the first CharacterSeparator, or the whole string if there is
        /// none. With "/" and ".-/-...", the separator is found at index 2, endOfFirst becomes 1
        /// and ".-" is returned. The scan starts at 1, so a separator at index 0 does not split.
        /// </summary>
        private string GetFirstMorseCode(string morseCodes)
        {
            if (string.IsNullOrEmpty(morseCodes))
            {
                return morseCodes;
            }

            int endOfFirst = morseCodes.Length - 1;

            for (int i = 1; i <= morseCodes.Length - CharacterSeparator.Length; i++)
            {
                if (morseCodes.HasSubstringOnPosition(CharacterSeparator, i, StringComparison.Ordinal))
                {
                    endOfFirst = i - 1;
                    break;
                }
            }

            return morseCodes.Substring(0, endOfFirst + 1);
        }

        /// <summary>
        /// Returns the part after the last CharacterSeparator, scanning backwards. With "/" and
        /// ".-/-...", the separator is found at index 2, beginningOfLast becomes 3 and "-..." is
        /// returned. Index 0 is never tested.
        /// </summary>
        private string GetLastMorseCode(string morseCodes)
        {
            if (string.IsNullOrEmpty(morseCodes))
            {
                return morseCodes;
            }

            int beginningOfLast = 0;

            for (int i = morseCodes.Length - 1; i > 0; i--)
            {
                if (morseCodes.HasSubstringOnPosition(CharacterSeparator, i, StringComparison.Ordinal))
                {
                    beginningOfLast = i + CharacterSeparator.Length;
                    break;
                }
            }

            return morseCodes.Substring(beginningOfLast);
        }

        /// <summary>
        /// Looks the code up in the cache by exact string and treats it as a word separator when
        /// the found meaning ends in whitespace, a separator or punctuation. It relies on Translate
        /// having built the cache first.
        /// </summary>
        private bool MorseCodeIsWordSeparator(string morseCode)
        {
            if (string.IsNullOrEmpty(morseCode))
            {
                return false;
            }

            // The cache is ordered longest meaning first, so when several items share a code, the
            // one with the longest meaning decides.
            var matchingMorseCode = morseCodesForTranslation.FirstOrDefault(code => code.MorseCode == morseCode);

            string meaning = matchingMorseCode?.Meaning;

            if (string.IsNullOrEmpty(meaning))
            {
                return false;
            }

            return IsWordSeparator(meaning.Last());
        }

        /// <summary>
        /// Counts UTF-16 units rather than bytes: 2 for a surrogate pair, otherwise 1, including at
        /// the last index.
        /// </summary>
        private int NumberOfBytesForCharOnPosition(string text, int position)
        {
            if (position >= text.Length - 1)
            {
                return 1;
            }
            else if (char.IsSurrogatePair(text[position], text[position + 1]))
            {
                return 2;
            }

            return 1;
        }

        /// <summary>
        /// First looks for an exact match; only if none is found and the option allows it, retries
        /// ignoring diacritics, skipping items that require them. Both passes keep the
        /// longest-first order.
        /// </summary>
        private MorseCodeItem TranslateCharactersOnPosition(string text, int position)
        {
            var morseCode = morseCodesForTranslation.FirstOrDefault(code =>
                TextOnPositionCorrespondsToCode(text, position, code, false));

            if (morseCode == null && RemoveDiacriticsOption == RemoveDiacriticsOption.RemoveIfLetterIsNotFound)
            {
                morseCode = morseCodesForTranslation.FirstOrDefault(code => !code.MeaningMustMatchIncludingDiacritics &&
                    TextOnPositionCorrespondsToCode(text, position, code, true));
            }

            return morseCode;
        }

        private bool TextOnPositionCorrespondsToCode(string text, int position, MorseCodeItem code, bool removeDiacritics)
        {
            // An item matches through either its normal meaning or its closing form.
            return TextOnPositionCorrespondsToCode(text, position, code.Meaning, code.WholeWordOnly, removeDiacritics) ||
                TextOnPositionCorrespondsToCode(text, position, code.MeaningClosingForm, code.WholeWordOnly, removeDiacritics);
        }

        private bool TextOnPositionCorrespondsToCode(string text, int position, string codeMeaning, bool wholeWordOnly,
            bool removeDiacritics)
        {
            if (string.IsNullOrEmpty(codeMeaning))
            {
                return false;
            }

            // The text doesn't have enough characters to correspond to the specified code
            if (position + codeMeaning.Length > text.Length)
            {
                return false;
            }

            // A whole-word item must have a word boundary on both sides, e.g. "SOS" in "SOS, help"
            // matches because the comma is punctuation.
            if (wholeWordOnly)
            {
                bool isBeginningOfWord = IsBeginningOfWord(text, position);
                bool isEndOfWord = IsEndOfWord(text, position + codeMeaning.Length - 1);
                if (!isBeginningOfWord || !isEndOfWord)
                {
                    return false;
                }
            }

            string textWithoutDiacritics = text.Substring(position, codeMeaning.Length);
            if (removeDiacritics)
            {
                textWithoutDiacritics = textWithoutDiacritics.RemoveDiacritics();
            }

            // The comparison ignores case, so "a" matches a meaning of "A".
            return string.Equals(textWithoutDiacritics, codeMeaning, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsBeginningOfWord(string text, int positionOfFirstLetter)
        {
            // The start of the text counts as a word boundary.
            if (positionOfFirstLetter <= 0)
            {
                return true;
            }

            char precedingChar = text[positionOfFirstLetter - 1];
            return IsWordSeparator(precedingChar);
        }

        private bool IsEndOfWord(string text, int positionOfLastLetter)
        {
            // The end of the text counts as a word boundary.
            if (positionOfLastLetter + 1 >= text.Length)
            {
                return true;
            }

            char followingChar = text[positionOfLastLetter + 1];
            return IsWordSeparator(followingChar);
        }

        private bool IsWordSeparator(char ch)
        {
            return char.IsWhiteSpace(ch) || char.IsSeparator(ch) || char.IsPunctuation(ch);
        }

        /// <summary>
        /// Writes the switch-to-Wabun code before the first Wabun item and the switch-back code
        /// before the next non-Wabun item. An unknown character (null) leaves the mode unchanged.
        /// The switch codes are searched in the full list, not the filtered cache, and recorded
        /// with source length 0 so they map to no input characters. SingleOrDefault throws if more
        /// than one item has the same special meaning. If no switch item exists, the mode stays as
        /// it was and the check repeats on later items.
        /// </summary>
        private void HandleJapaneseModes(MorseCodeItem codeBeforeItIsAdded, TranslationResultBuilder translationBuilder)
        {
            if (codeBeforeItIsAdded == null)
            {
                return;
            }

            if (!isInJapaneseWabunMode && codeBeforeItIsAdded.IsJapaneseWabun)
            {
                var switchToWabunMode = MorseCodesList.SingleOrDefault(code => code.SpecialMeaning == MorseCodeSpecialMeaning.SwitchFromInternationalToWabun);
                if (switchToWabunMode != null)
                {
                    translationBuilder.AppendTranslation(switchToWabunMode.MorseCode, 0);
                    translationBuilder.AppendTranslationWithoutAddingIndicesToMap(CharacterSeparator);
                    isInJapaneseWabunMode = true;
                }
            }

            if (isInJapaneseWabunMode && !codeBeforeItIsAdded.IsJapaneseWabun)
            {
                var switchBackToInternational = MorseCodesList.SingleOrDefault(code => code.SpecialMeaning == MorseCodeSpecialMeaning.SwitchFromWabunToInternational);
                if (switchBackToInternational != null)
                {
                    translationBuilder.AppendTranslation(switchBackToInternational.MorseCode, 0);
                    translationBuilder.AppendTranslationWithoutAddingIndicesToMap(CharacterSeparator);
                    isInJapaneseWabunMode = false;
                }
            }
        }
    }
}
