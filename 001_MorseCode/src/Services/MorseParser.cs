using System;
using System.Collections.Generic;
using System.Linq;

namespace MorseCode.Services
{
    /// <summary>
    /// Parses the specified morse text into the individual morse symbols (dot, dash, letter separator, word separator).
    /// </summary>
    public class MorseParser
    {
        /// <summary>
        /// Letter start positions, built on first use and never rebuilt. They are built by a
        /// separate parser that uses the default "/" and "//" separators, not this instance's
        /// LettersSeparator or WordsSeparator.
        /// </summary>
        private List<int> lettersStartPositions = null;

        /// <summary>
        /// Gets the morse text to parse.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Gets the position of the next symbol to read.
        /// </summary>
        public int Position { get; private set; }

        /// <summary>
        /// Gets or sets the string, which separates letters in the morse text.
        /// If it is changed after reading some symbols, the parser should be restarted (MoveToStart...).
        /// </summary>
        public string LettersSeparator { get; set; } = "/";

        /// <summary>
        /// Gets or sets the string, which separates words in the morse text.
        /// If it is changed after reading some symbols, the parser should be restarted (MoveToStart...).
        /// </summary>
        public string WordsSeparator { get; set; } = "//";

        /// <summary>
        /// Initializes a new instance of the <see cref="MorseParser"/> class.
        /// </summary>
        /// <param name="text">The text to parse. It should contain morse characters '.' and '-', but also other symbols, such as spaces or newlines.</param>
        public MorseParser(string text)
        {
            // Replace all whitespace characters except new lines and unify the slashes
            this.Text = MorseCode.StringExtensions.UnifySlashes(text.UnifyWhiteSpacesExceptForNewLines());
        }

        /// <summary>
        /// Gets a value indicating whether there is no more data to read.
        /// </summary>
        public bool NoMoreDataToRead => string.IsNullOrEmpty(this.Text) || Position >= this.Text.Length;

        /// <summary>
        /// Parses the next morse symbol, starting from the current position.
        /// If it is impossible to read (no more symbols), MorseSymbol.End is returned.
        /// If there is unknown symbol in the text, MorseSymbol.Unknown is returned and the current position is increased. Therefore, it is possible to continue parsing.
        /// </summary>
        /// <returns>The result of the parsing, if there is no more data, MorseSymbol.End is returned.</returns>
        public MorseSymbol ParseNextSymbol()
        {
            // No more data for parsing?
            if (this.NoMoreDataToRead)
            {
                return MorseSymbol.End;
            }

            // Is it a word separator?
            if (this.Text.HasSubstringOnPosition(this.WordsSeparator, Position, StringComparison.Ordinal))
            {
                // The word separator is tested before the letter separator because the default
                // "//" begins with "/". In the other order, "//" would be read as two letter
                // separators.
                this.Position += WordsSeparator.Length;
                return MorseSymbol.WordSeparator;
            }

            // New lines are also treated as word separators
            if (this.Text[Position].IsNewLine())
            {
                this.Position += 1;
                return MorseSymbol.WordSeparator;
            }

            // Is it a letter separator?
            if (this.Text.HasSubstringOnPosition(this.LettersSeparator, Position, StringComparison.Ordinal))
            {
                // Reached only when the word separator did not match here, so a single "/" becomes
                // a letter separator.
                this.Position += LettersSeparator.Length;
                return MorseSymbol.LetterSeparator;
            }

            // A dot?
            if (this.HasDotOnPosition(this.Text, this.Position))
            {
                this.Position += 1;
                return MorseSymbol.Dot;
            }

            // A dash?
            if (this.HasDashOnPosition(this.Text, this.Position))
            {
                this.Position += 1;
                return MorseSymbol.Dash;
            }

            // Otherwise move to the next symbol and return Unknown.
            this.Position++;
            // An unknown character still moves Position by one, so every call advances until End
            // and ParseToEnd always terminates.
            return MorseSymbol.Unknown;
        }

        /// <summary>
        /// Tests whether there is a dot on the specified position.
        /// </summary>
        /// <param name="text">The text in which it is tested.</param>
        /// <param name="position">The position to test.</param>
        /// <returns>True if there is a dot on the specified position, otherwise false.</returns>
        private bool HasDotOnPosition(string text, int position)
        {
            if (position >= text.Length)
            {
                return false;
            }

            return MorseTextConstants.IsDot(text[position]);
        }

        /// <summary>
        /// Tests whether there is a dash on the specified position.
        /// </summary>
        /// <param name="text">The text on which it is tested.</param>
        /// <param name="position">The position to test.</param>
        /// <returns>True if there is a dash on the specified position, otherwise false.</returns>
        private bool HasDashOnPosition(string text, int position)
        {
            if (position >= text.Length)
            {
                return false;
            }

            return MorseTextConstants.IsDash(text[position]);
        }

        /// <summary>
        /// Parses all morse symbols from the current position to the end.
        /// </summary>
        /// <returns>List of result symbols.</returns>
        public List<MorseSymbol> ParseToEnd()
        {
            List<MorseSymbol> symbols = new List<MorseSymbol>();
            // Parsing starts from the current Position, not from the text start, and leaves
            // Position at the end of the text.
            while (!this.NoMoreDataToRead)
            {
                MorseSymbol symbol = this.ParseNextSymbol();
                symbols.Add(symbol);
            }

            return symbols;
        }

        /// <summary>
        /// Moves the parser to the start of the morse text.
        /// </summary>
        public void MoveToStart()
        {
            this.Position = 0;
        }

        /// <summary>
        /// Moves the parser to the start of the next letter, based on the current position.
        /// Can be used for skipping letters.
        /// </summary>
        public void MoveToNextLetter()
        {
            if (this.NoMoreDataToRead)
            {
                return;
            }

            // Only the cached starts are used here, so text before the first letter or after the
            // last one is never a target.
            this.EnsureLettersStartPositionsListIsInitialized();
            if (this.lettersStartPositions.Count == 0)
            {
                return;
            }

            // A position before the first letter maps to index 0, so this moves to the second
            // letter. At the last letter, Position stays unchanged.
            int indexInList = this.GetIndexInLettersStartPositionsList(this.Position);
            if (indexInList < this.lettersStartPositions.Count - 1)
            {
                this.Position = this.lettersStartPositions[indexInList + 1];
            }
        }

        /// <summary>
        /// Moves the parser to the start of the letter, to which the current position points.
        /// </summary>
        public void MoveToCurrentLetterBeginning()
        {
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            // We are at the beginning of the text? Do not continue
            if (Position == 0)
            {
                return;
            }

            EnsureLettersStartPositionsListIsInitialized();
            if (lettersStartPositions.Count == 0)
            {
                return;
            }

            var indexInList = GetIndexInLettersStartPositionsList(this.Position);
            // A position inside the separators after a letter maps back to that letter's start.
            this.Position = lettersStartPositions[indexInList];
        }

        /// <summary>
        /// Moves the parser to the start of the previous letter, based on the current position.
        /// Can be used for jumping back.
        /// </summary>
        public void MoveToPreviousLetter()
        {
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            // We are at the beginning of the text? Do not continue
            if (Position == 0)
            {
                return;
            }

            this.EnsureLettersStartPositionsListIsInitialized();
            if (this.lettersStartPositions.Count == 0)
            {
                return;
            }

            var textPosition = this.Position;
            int indexInList = this.GetIndexInLettersStartPositionsList(textPosition);
            // Jump the at the beginning of the current letter...
            if (textPosition == this.lettersStartPositions[indexInList])
            {
                // ...but not when it is the first character, where we can move
                if (indexInList > 0)
                {
                    // Already at a letter start, so step back one whole letter.
                    textPosition = this.lettersStartPositions[indexInList - 1];
                }
                else
                {
                    // At the first letter's start there is nowhere earlier to go, so Position
                    // stays.
                    textPosition = this.lettersStartPositions[indexInList];

                }
            }
            else
            {
                // Move to the beginning of the current letter
                textPosition = this.lettersStartPositions[indexInList];
            }

            this.Position = textPosition;
        }

        /// <summary>
        /// Moves the parser to the specified index in the text.
        /// This property can be used for saving and restoring the parser position.
        /// </summary>
        /// <param name="index">The index in the text.</param>
        public void MoveTo(int index)
        {
            if (string.IsNullOrEmpty(this.Text))
            {
                throw new NullReferenceException(nameof(this.Text));
            }

            // Only 0 to Length - 1 is accepted, so the end position that ParseToEnd leaves cannot
            // be restored this way. Empty text throws before this check.
            if (index < 0 || index > this.Text.Length - 1)
            {
                throw new ArgumentOutOfRangeException(nameof(index), $"index: {index}, text length {this.Text.Length}");
            }

            this.Position = index;
        }

        /// <summary>
        /// Tests whether the specified index in text is valid, that means it is not negative and
        /// less than the text length.
        /// </summary>
        /// <param name="index">The index in the text (position).</param>
        /// <returns>True, if it is valid, otherwise false.</returns>
        public bool IsPositionValid(int index)
        {
            if (string.IsNullOrEmpty(this.Text))
            {
                return false;
            }

            if (index < 0 || index > this.Text.Length - 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the list of positions in the text in which the letters starts.
        /// </summary>
        private void EnsureLettersStartPositionsListIsInitialized()
        {
            if (this.lettersStartPositions != null)
            {
                return;
            }

            this.lettersStartPositions = new List<int>();
            var parser = new MorseParser(this.Text);

            // Starts as true so the first dot or dash in the text is recorded. Any other symbol
            // (separator, new line, unknown) ends the current letter. Example: ".-/-.." gives
            // starts [0, 3].
            bool letterStarted = true;

            while (!parser.NoMoreDataToRead)
            {
                var symbolPosition = parser.Position;
                var symbol = parser.ParseNextSymbol();
                switch (symbol)
                {
                    // Dot or dash? We are in the letter right now
                    case MorseSymbol.Dot:
                    case MorseSymbol.Dash:
                        if (letterStarted)
                        {
                            lettersStartPositions.Add(symbolPosition);
                            letterStarted = false;
                        }
                        break;
                    default:
                        letterStarted = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the index in the 'lettersStartPositions' list corresponding to the specified value in text.
        /// </summary>
        /// <param name="positionInText">The position in the parsed text.</param>
        /// <returns>The index in the list.</returns>
        private int GetIndexInLettersStartPositionsList(int positionInText)
        {
            // No text to iterate through
            if (string.IsNullOrEmpty(Text))
            {
                return 0;
            }

            EnsureLettersStartPositionsListIsInitialized();

            // No items to iterate through
            if (this.lettersStartPositions.Count == 0)
            {
                return 0;
            }

            // The list is in ascending text order, so the first start greater than the position
            // means the position lies in the previous letter.
            for (int i = 0; i < this.lettersStartPositions.Count; i++)
            {
                // Position is at the beginning of a letter, return its index
                if (positionInText == this.lettersStartPositions[i])
                {
                    return i;
                }

                // Positions between letters resolve to the letter before them, and positions
                // before the first letter resolve to index 0.
                if (positionInText < this.lettersStartPositions[i])
                {
                    // The position is before the first letter, return the first letter's index
                    if (i <= 0)
                    {
                        return 0;
                    }

                    // Otherwise, return the previous position, returned at previous loop iteration
                    return i - 1;
                }
            }

            // Otherwise, the position is in the last letter
            return this.lettersStartPositions.Count - 1;
        }
    }
}
