/*
 * Builds a TranslationResult step by step. Each append adds translated text and, for every
 * original character it consumed, an entry recording where that translation starts. GetTranslation
 * copies the current text and map, so building can continue afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MorseCode.Models
{
    public class TranslationResultBuilder
    {
        private StringBuilder translationBuilder = new StringBuilder();

        private List<int> originalTextCharactersIndices = new List<int>();

        /// <summary>
        /// Positions are taken before appending: "AB" for 1 character, then "C" for 2, gives text
        /// "ABC" and map [0,2,2]. A length of 0 adds text with no entries.
        /// </summary>
        public void AppendTranslation(string translation, int originalTextCharacterLength)
        {
            for (int i = 0; i < originalTextCharacterLength; i++)
            {
                originalTextCharactersIndices.Add(translationBuilder.Length);
            }

            translationBuilder.Append(translation);
        }

        public void AppendTranslation(char translation, int originalTextCharacterLength)
        {
            for (int i = 0; i < originalTextCharacterLength; i++)
            {
                originalTextCharactersIndices.Add(translationBuilder.Length);
            }

            translationBuilder.Append(translation);
        }

        /// <summary>
        /// Shifts later positions without adding map entries, so no original character points to
        /// where this text starts.
        /// </summary>
        public void AppendTranslationWithoutAddingIndicesToMap(string translation)
        {
            translationBuilder.Append(translation);
        }

        /// <summary>
        /// Skipped characters map to the largest position recorded so far, or 0 if none; after the
        /// example above, skipping 1 gives [0,2,2,2].
        /// </summary>
        public void SkipCharsInOriginalText(int originalTextCharacterLength)
        {
            int lastIndexInResult = 0;

            if (originalTextCharactersIndices.Count > 0)
            {
                lastIndexInResult = originalTextCharactersIndices.Max();
            }

            for (int i = 0; i < originalTextCharacterLength; i++)
            {
                originalTextCharactersIndices.Add(lastIndexInResult);
            }
        }

        public TranslationResult GetTranslation()
        {
            return new TranslationResult
            {
                TranslatedText = translationBuilder.ToString(),
                TranslatedTextCharactersIndices = originalTextCharactersIndices.ToArray(),
            };
        }
    }
}
