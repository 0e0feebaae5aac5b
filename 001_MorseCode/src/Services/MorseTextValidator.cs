using System;

namespace MorseCode.Services
{
    public class MorseTextValidator
    {
        /// <summary>
        /// Gets or sets a value indicating whether multiple letters are allowed in the validated text.
        /// </summary>
        public bool AllowMultipleLetters { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether spaces are allowed in the validated text.
        /// </summary>
        public bool AllowSpaces { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether new lines allowed in the validated text.
        /// </summary>
        public bool AllowNewLines { get; set; } = true;

        /// <summary>
        /// Gets or sets the string, which ism used for separating morse characters.
        /// This property is important for allowing multiple letters.
        /// </summary>
        public string CharacterSeparator { get; set; } = "/";

        /// <summary>
        /// Initializes a new instance of the <see cref="MorseTextValidator"/> class.
        /// </summary>
        public MorseTextValidator(bool singleLetterOnly)
        {
            // One flag drives all three settings. The properties can still be changed individually
            // afterwards.
            this.AllowMultipleLetters = !singleLetterOnly;
            this.AllowSpaces = !singleLetterOnly;
            this.AllowNewLines = !singleLetterOnly;
        }

        /// <summary>
        /// Validates whether the specified morse text is valid.
        /// This method does not validate whether the text is morse encoded, but whether it contains invalid symbols.
        /// </summary>
        /// <param name="morseText">The morse text to validate.</param>
        /// <returns>True, if the text is valid, otherwise false.</returns>
        public bool Validate(string morseText)
        {
            // Null or empty text counts as valid.
            if (string.IsNullOrEmpty(morseText))
            {
                return true;
            }

            // Only the first character of CharacterSeparator is compared, so "//" is checked as
            // '/'. Null or empty falls back to '/'.
            char separator = !string.IsNullOrEmpty(this.CharacterSeparator) ?
                this.CharacterSeparator[0] : '/';

            foreach (var character in morseText)
            {
                // Dot or dash?
                if (MorseTextConstants.IsDot(character) || MorseTextConstants.IsDash(character))
                {
                    // Dots and dashes are accepted in every mode, including single-letter mode.
                    continue;
                }

                // The separator?
                if (this.AllowMultipleLetters)
                {
                    if (character == separator)
                    {
                        continue;
                    }

                    // Allow slashes
                    if (separator == '/')
                    {
                        // With the '/' separator, '|' and '\' are accepted too. This happens only
                        // when multiple letters are allowed.
                        if (character == '|' || character == '\\')
                        {
                            continue;
                        }
                    }
                }

                // Space?
                if (char.IsWhiteSpace(character) && this.AllowSpaces)
                {
                    continue;
                }

                // New line?
                if (this.AllowNewLines)
                {
                    // char.IsWhiteSpace is true for '\n' and '\r', so new lines already pass the
                    // space test when AllowSpaces is true. This check matters only when spaces are
                    // disallowed.
                    if (character == '\n' || character == '\r')
                    {
                        continue;
                    }
                }

                // All previous tests were negative => not valid
                return false;
            }

            // All characters were valid => the text is valid
            return true;
        }
    }
}
