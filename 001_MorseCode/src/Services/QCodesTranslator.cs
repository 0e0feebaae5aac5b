using MorseCode.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MorseCode.Services
{
    /// <summary>
    /// Translates Q-codes found in the given text.
    /// </summary>
    public class QCodesTranslator
    {
        /// <summary>
        /// '?' is a divider, so the question form "QRL?" still ends the word after the code.
        /// </summary>
        private char[] wordDividers = { '.', ',', ';', '!', '?', ' ', '\t', '\r', '\n' };
        private char[] whitespaces  = { ' ', '\t', '\r', '\n' };

        private List<QCode> qCodesList;
        /// <summary>
        /// Gets or sets the list of Q-codes to search for.
        /// This property MUST be set before calling the FindQCodes() or AddQCodesMeaningsIntoTranslationResult() methods.
        /// </summary>
        public List<QCode> QCodesList
        {
            get
            {
                return qCodesList;
            }
            set
            {
                this.qCodesList = value;
                // The 'Q' shortcut flag is recomputed only when the list is replaced. Changing the
                // list in place does not refresh it.
                this.allQcodesStartsWithQ = this.CheckIfAllCodesStartsWithQ();
            }
        }

        private bool allQcodesStartsWithQ = true;

        /// <summary>
        /// Returns true if the specified character divides words.
        /// </summary>
        private bool IsWordDivider(char character)
        {
            return wordDividers.Contains(character);
        }

        /// <summary>
        /// Returns true if the specified character is whitespace.
        /// </summary>
        private bool IsWhitespace(char character)
        {
            return whitespaces.Contains(character);
        }

        /// <summary>
        /// Adds the Q-codes found in the specified text into the result.
        /// Note: Assumes, that the result has TranslatedText, which is of the same length as the TranslatedTextCharactersIndices.
        /// </summary>
        public void AddQCodesMeaningsIntoTranslationResult(TranslationResult translation)
        {
            // Nothing to check
            if (string.IsNullOrEmpty(translation.TranslatedText))
            {
                return;
            }

            // The codes come back in ascending position with no overlaps. The copy loop below
            // relies on that.
            var qCodes = this.FindQCodes(translation.TranslatedText);

            // No Q-codes found, nothing to do
            if (qCodes.Count == 0)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            int previousQCodePositionInText = 0;
            int totalPreviousAddedCharacters = 0;

            foreach (var qCodeFullInfo in qCodes)
            {
                // Add everything between the Q-code and previous Q-code (or text start)
                sb.Append(translation.TranslatedText.Substring(previousQCodePositionInText, qCodeFullInfo.PositionInText - previousQCodePositionInText));

                // Add the Q-code
                string qCodeText = translation.TranslatedText.Substring(qCodeFullInfo.PositionInText, qCodeFullInfo.Length).ToUpperInvariant();
                // The copied span includes any whitespace and the question mark of the question
                // form. Example: "qrl ?" becomes "QRL ?".
                sb.Append(qCodeText);

                // Add the Q-code meaning
                string qCodeMeaning = qCodeFullInfo.HasQuestionForm ? " (" + qCodeFullInfo.QCode.MeaningQuestion + ")" : " (" + qCodeFullInfo.QCode.Meaning + ")";
                // The meaning goes in parentheses right after the code. The question form uses
                // MeaningQuestion.
                sb.Append(qCodeMeaning);

                // Remeber that the indices in the translation result must be moved
                this.UpdateIndexWhenQCodeIsMeaningAdded(translation, qCodeFullInfo.PositionInText, qCodeFullInfo.Length, qCodeMeaning.Length, totalPreviousAddedCharacters);

                // Correct total added characters
                totalPreviousAddedCharacters += qCodeMeaning.Length;

                // The next copy starts right after this code's span, so the meaning is inserted
                // without dropping source text.
                previousQCodePositionInText = qCodeFullInfo.PositionInText + qCodeText.Length;
            }

            // Append the rest of the text
            sb.Append(translation.TranslatedText.Substring(previousQCodePositionInText, translation.TranslatedText.Length - previousQCodePositionInText));

            translation.TranslatedText = sb.ToString();
        }

        /// <summary>
        /// Updates the TranslatedTextCharactersIndices for the specified translation for addition of the Q-code meaning.
        /// NOTE: READ COMMENTS for understanding!
        /// </summary>
        private void UpdateIndexWhenQCodeIsMeaningAdded(TranslationResult translation, int qCodeIndex, int qCodeLength, int qCodeMeaningLength, int totalPreviouslyAddedCharacters)
        {
            // WARNING
            // Q-codes doe NOT and can NOT be morse-encoded, because morse does not support diacritics (only 26 letters).
            // Should this ever change, the handling of this indices array will need changing!

            int qCodeIndexEnd = qCodeIndex + qCodeLength + totalPreviouslyAddedCharacters;
            // Index 0 is never shifted. The end index adds earlier insertions because stored
            // indices already point into the expanded text. Example: code at 0, length 3, meaning
            // length 4 means indices greater than 3 grow by 4.
            for (int i = 1; i < translation.TranslatedTextCharactersIndices.Length; i++)
            {
                // QCode must be first expanded, then we need to compare the values
                if (translation.TranslatedTextCharactersIndices[i] > qCodeIndexEnd)
                {
                    // Only indices strictly greater than the end move, so an index equal to the
                    // end stays.
                    translation.TranslatedTextCharactersIndices[i] += qCodeMeaningLength;
                }
            }
        }

        /// <summary>
        /// Finds the QCodes in the specified text.
        /// </summary>
        public List<QCodeWithPosition> FindQCodes(string text)
        {
            if (this.QCodesList == null)
            {
                throw new NullReferenceException("The QCodesList property must be set and populated first.");
            }

            // Nothing to examine
            if (string.IsNullOrEmpty(text))
            {
                return new List<QCodeWithPosition>();
            }

            // True at the start so a code at position 0 can match.
            bool wordStarted = true;

            List<QCodeWithPosition> qCodedFound = new List<QCodeWithPosition>();

            for (int i = 0; i < text.Length;)
            {
                // New word divider is detected, the word is finished and next determination should be restarted
                if (this.IsWordDivider(text[i]))
                {
                    wordStarted = true;
                    i++;
                    continue;
                }

                // A Q-Code can be detected, try to find whether it is Q-Code
                if (wordStarted)
                {
                    var qCodeOnPosition = this.GetQCodeOnPositionFullInfoOrNull(text, i);
                    if (qCodeOnPosition != null)
                    {
                        qCodedFound.Add(qCodeOnPosition);
                        // Skips the rest of the code. The i++ below then steps past it, and a
                        // trailing '?' is a divider handled next round.
                        i += (qCodeOnPosition.QCode.Code.Length - 1);
                    }
                }

                // Move to the next character
                i++;
                // Any non-divider character clears the flag, so codes match only at word starts.
                // "AQRL" never matches.
                wordStarted = false;
            }

            return qCodedFound;
        }

        /// <summary>
        /// Gets a Q-Code on the specified position in the specified text,
        /// including information on whether the Q-Code is its question form and its length.
        /// </summary>
        private QCodeWithPosition GetQCodeOnPositionFullInfoOrNull(string text, int position)
        {
            var qCode = this.GetQCodeOnPositionOrNull(text, position);

            // No Q-code found on the specified position
            if (qCode == null)
            {
                return null;
            }

            // Whitespace between the code and '?' is allowed for the question form.
            var index = position + qCode.Code.Length;

            // Question Q-code has separate question mark, so skip all whitespaces
            while (index < text.Length && IsWhitespace(text[index]))
            {
                index++;
            }

            // Check if the form is question form - does it end with a question mark
            bool hasQuestionSign = index < text.Length && text[index] == '?';
            // End of this Q-code in the text
            var endIndex = !hasQuestionSign ? position + qCode.Code.Length : (index + 1);

            // Length is the code length, or runs through the '?'. Example: "QRL ?" at 0 gives
            // Length 5 and HasQuestionForm true.
            var qCodeWithPosition = new QCodeWithPosition()
            {
                QCode = qCode,
                PositionInText = position,
                Length = endIndex - position,
                HasQuestionForm = hasQuestionSign,
            };

            return qCodeWithPosition;
        }

        private QCode GetQCodeOnPositionOrNull(string text, int position)
        {
            // All known Q-codes start with "Q", so there is no need to iterate through all Q-codes if the character on the position is not 'Q'
            if (allQcodesStartsWithQ && position < text.Length && text[position] != 'q' && text[position] != 'Q')
            {
                // With every code starting with 'Q', a character other than 'q' or 'Q' cannot
                // begin a code.
                return null;
            }

            foreach (var code in this.QCodesList)
            {
                // A code must be followed by a word divider or the text end, so "QRLX" does not
                // match "QRL". The first matching code in list order wins.
                if (position + code.Code.Length < text.Length)
                {
                    // There is more text after Q-code in the message, make sure it is the next word
                    if (!IsWordDivider(text[position + code.Code.Length]))
                    {
                        continue;
                    }
                }

                if (TextOnPositionCorrespondsToQCode(text, position, code))
                {
                    return code;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks whether the character on the specified index in the given string corresponds to the specified Q-Code.
        /// </summary>
        /// <returns>True if the string shows that the Q-Code and false otherwise.</returns>
        private bool TextOnPositionCorrespondsToQCode(string text, int position, QCode code)
        {
            // Is not long enough for the Q-Code
            if (position + code.Code.Length > text.Length)
            {
                return false;
            }

            // Matching ignores case, so "qrl" and "QRL" are equal.
            return string.Equals(text.Substring(position, code.Code.Length), code.Code, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Checks whether all Q-codes from the current list starts with "Q".
        /// </summary>
        private bool CheckIfAllCodesStartsWithQ()
        {
            foreach (var qCode in this.QCodesList)
            {
                // Empty codes do not clear the flag.
                if (qCode.Code.Length > 0 && qCode.Code[0] != 'q' && qCode.Code[0] != 'Q')
                {
                    return false;
                }
            }

            return true;
        }
    }

}
