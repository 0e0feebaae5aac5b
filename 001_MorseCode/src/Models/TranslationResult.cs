/*
 * Holds translated text with a map whose entry at position i is the index in TranslatedText where
 * the translation of original character i begins. Forward lookups index the map directly with
 * clamping, while backward lookups search it. Two results can be composed into one covering a
 * two-step translation.
 */
using MorseCode.Services;

namespace MorseCode.Models
{
    public class TranslationResult
    {
        public string TranslatedText { get; set; }
        public int[] TranslatedTextCharactersIndices { get; set; } = new int[0];

        /// <summary>
        /// Composes the maps: each original index is looked up in first, and that intermediate
        /// index in second; out-of-range intermediates map to 0. Example: first [0,2,4] and second
        /// [0,0,3,3,6] give [0,3,6] with second's text.
        /// </summary>
        public static TranslationResult ChainTranslationResults(TranslationResult first, TranslationResult second)
        {
            var result = new TranslationResult
            {
                TranslatedText = second.TranslatedText
            };

            result.TranslatedTextCharactersIndices = new int[first.TranslatedTextCharactersIndices.Length];

            for (int i = 0; i < result.TranslatedTextCharactersIndices.Length; i++)
            {
                var indexInFirst = first.TranslatedTextCharactersIndices[i];
                var indexInSecond = (indexInFirst >= 0 && indexInFirst < second.TranslatedTextCharactersIndices.Length) ?
                    second.TranslatedTextCharactersIndices[indexInFirst] : 0;

                result.TranslatedTextCharactersIndices[i] = indexInSecond;
            }

            return result;
        }

        public int GetIndexInOriginalText(int indexInTranslatedText)
        {
            if (TranslatedTextCharactersIndices.Length == 0)
            {
                // TranslatedText is empty, cant get index inside it
                return 0;
            }

            if (TranslatedTextCharactersIndices.Length == 1)
            {
                return TranslatedTextCharactersIndices[0];
            }

            // An exact hit returns the first original character whose translation starts there.
            for (int i = 0; i < TranslatedTextCharactersIndices.Length; i++)
            {
                if (TranslatedTextCharactersIndices[i] == indexInTranslatedText)
                {
                    return i;
                }
            }

            // Otherwise, finds the gap between consecutive entries that contains the position and
            // backs up to the first original character of that run: map [0,4,4,9] and position 6
            // give 1.
            for (int i = 0; i < TranslatedTextCharactersIndices.Length - 1; i++)
            {
                if (TranslatedTextCharactersIndices[i] < indexInTranslatedText &&
                    indexInTranslatedText < TranslatedTextCharactersIndices[i + 1])
                {
                    int indexInOriginalText = i;

                    while (indexInOriginalText > 0 && TranslatedTextCharactersIndices[indexInOriginalText - 1] ==
                        TranslatedTextCharactersIndices[indexInOriginalText])
                    {
                        indexInOriginalText--;
                    }

                    return indexInOriginalText;
                }
            }

            // Positions before the first entry map to 0; positions after the last one fall through
            // to GetLastIndex.
            if (indexInTranslatedText < TranslatedTextCharactersIndices[0])
            {
                return 0;
            }

            return GetLastIndex();
        }

        /// <summary>
        /// Returns where the trailing run of equal entries begins: [0,4,9,9,9] gives 2. The loop
        /// stops at index 2, so index 1 is never compared with index 0.
        /// </summary>
        private int GetLastIndex()
        {
            int length = 1;

            for (int i = TranslatedTextCharactersIndices.Length - 1; i > 1 &&
                TranslatedTextCharactersIndices[i] == TranslatedTextCharactersIndices[i - 1]; i--)
            {
                length++;
            }

            return TranslatedTextCharactersIndices.Length - length;
        }

        public int GetIndexInTranslatedText(int indexInOriginalText)
        {
            if (TranslatedTextCharactersIndices.Length == 0)
            {
                // TranslatedText is empty, cant get index inside it
                return 0;
            }

            // Indices past the end clamp to the last entry: with a map of length 3, index 10 reads
            // entry 2.
            if (indexInOriginalText >= TranslatedTextCharactersIndices.Length)
            {
                indexInOriginalText = TranslatedTextCharactersIndices.Length - 1;
            }

            // Negative indices are logged once and treated as 0.
            if (indexInOriginalText < 0)
            {
                Logger.LogErrorJustOnce("GetIndexInTranslatedText",
                    $"Negative index ({indexInOriginalText}) in GetIndexInTranslatedText(indexInOriginalText)." +
                    $" TranslatedTextCharactersIndices.Length={TranslatedTextCharactersIndices.Length}");
                indexInOriginalText = 0;
            }

            return TranslatedTextCharactersIndices[indexInOriginalText];
        }
    }
}
