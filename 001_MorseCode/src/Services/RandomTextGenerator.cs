using MorseCode.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MorseCode.Services
{
    /// <summary>
    /// Generates random textual text with sentences and words and so on.
    /// </summary>
    public class RandomTextGenerator
    {
        /// <summary>
        /// Minimum of words per one sentence.
        /// </summary>
        public int WordsInSentenceMin { get { return wordsInSentenceMin; } }

        /// <summary>
        /// Maximum of words per one sentence.
        /// </summary>
        public int WordsInSentenceMax { get { return wordsInSentenceMax; } }

        /// <summary>
        /// Minimum of sentences per one text.
        /// </summary>
        public int SentencesMin { get; set; } = 3;

        /// <summary>
        /// Maximum of sentences per one text.
        /// </summary>
        public int SentencesMax { get; set; } = 10;

        /// <summary>
        /// One number will be in up to N words.
        /// This property is the N.
        /// </summary>
        public int WordsToNumbersRelation { get { return wordsToNumbersRelation; } }

        /// <summary>
        /// One comma (',') will be found in about N non-comma words.
        /// </summary>
        public int CommaToNonCommaRelation { get; } = 5;

        /// <summary>
        /// Minimum of letters in a word.
        /// </summary>
        public int LettersInWordMin { get { return lettersInWordMin; } }

        /// <summary>
        /// Maximum of letters in a word.
        /// </summary>
        public int LettersInWordMax { get { return lettersInWordMax; } }

        /// <summary>
        /// Minimum of numerals in a number.
        /// </summary>
        public int NumeralsInNumberMin { get { return numeralsInNumberMin; } }

        /// <summary>
        /// Maximum of numerals in a number.
        /// </summary>
        public int NumeralsInNumberMax { get { return numeralsInNumberMax; } }

        /// <summary>
        /// Gets or sets how will be handling the encoding a text
        /// whit some special values, like il case in Turkish.
        /// </summary>
        public SpecialCasesHandling SpecialCasesHandling { get; set; }

        /// <summary>
        /// Characters valid for random text generation.
        /// </summary>
        public string Letters { get; set; }

        /// <summary>
        /// Weight for each letter.
        /// If some letter has a weight greater than other letter, it will be generated more frequently.
        /// </summary>
        public int[] LettersWeights { get; set; }

        /// <summary>
        /// Characters for random number generation.
        /// </summary>
        public string Numbers { get; set; }

        /// <summary>
        /// True, when the last character added was a space.
        /// </summary>
        private bool lastCharacterWasSpace;

        /// <summary>
        /// Minimum of words per one sentence.
        /// </summary>
        private int wordsInSentenceMin = 3;

        /// <summary>
        /// Maximum of words per one sentence.
        /// </summary>
        private int wordsInSentenceMax = 8;

        /// <summary>
        /// One number will be in up to N words.
        /// </summary>
        private int wordsToNumbersRelation = 10;
        
        /// <summary>
        /// Minimum of letters in a word.
        /// </summary>
        private int lettersInWordMin = 1;

        /// <summary>
        /// Maximum of letters in a word.
        /// </summary>
        private int lettersInWordMax = 9;

        /// <summary>
        /// Minimum of numerals in a number.
        /// </summary>
        private int numeralsInNumberMin = 1;

        /// <summary>
        /// Maximum of numerals in a number.
        /// </summary>
        private int numeralsInNumberMax = 6;

        /// <summary>
        /// The random number generator.
        /// </summary>
        private Random random = new Random();

        /// <summary>
        /// Number generator with weights.
        /// </summary>
        private RandomWithWeights randomForLetters = new RandomWithWeights();

        /// <summary>
        /// True, when next letter added should be uppercase one.
        /// </summary>
        private bool uppercaseCharacter = true;

        /// <summary>
        /// True if the period ('.') can be used in the text.
        /// </summary>
        private bool canUsePeriod = true;

        /// <summary>
        /// True if the questionmark ('?') can be used in the text.
        /// </summary>
        private bool canUseQuestionmark = true;

        /// <summary>
        /// True if the comma (',') can be used in the text.
        /// </summary>
        private bool canUseComma = true;

        public RandomTextGenerator(List<MorseCodeItem> morseCodesList, SpecialCasesHandling specialCasesHandling)
        {
            // Letters and Numbers come only from visible, enabled, single-character items,
            // lowercased with the chosen special-case handling.
            this.SpecialCasesHandling = specialCasesHandling;

            // Filter the morse codes
            // visible, enabled, one character letters and numbers, in lower case
            List<char> lettersFromMorseCodesPossibilities = morseCodesList
                .Where((code) =>
                    code.Group == MorseCodeGroup.Letter
                    && code.Hidden == false
                    && code.EnabledForTranslatorToMorse == true
                    && code.Meaning.Length == 1)
                .Select((code) => code.Meaning.ToLowerLocalized(specialCasesHandling).First())
                .ToList();

            List<char> numbersFromMorseCodesPossibilities = morseCodesList
                .Where((code) =>
                    code.Group == MorseCodeGroup.Number
                    && code.Hidden == false
                    && code.EnabledForTranslatorToMorse == true
                    && code.Meaning.Length == 1)
                .Select((code) => code.Meaning.ToLowerLocalized(specialCasesHandling).First())
                .ToList();

            // Punctuation availability checks every item, regardless of group, Hidden or
            // EnabledForTranslatorToMorse.
            this.canUsePeriod = morseCodesList.Any((code) => code.Meaning == ".");
            this.canUseQuestionmark = morseCodesList.Any((code) => code.Meaning == "?");
            this.canUseComma = morseCodesList.Any((code) => code.Meaning == ",");

            this.Letters = string.Join(string.Empty, lettersFromMorseCodesPossibilities);

            // Null means uniform weights. Weights set later must have one entry per character of
            // Letters.
            this.LettersWeights = null;

            this.Numbers = string.Join(string.Empty, numbersFromMorseCodesPossibilities);
        }

        /// <summary>
        /// Generates the random text based on the configurations.
        /// </summary>
        public string GetRandomText()
        {
            StringBuilder sb = new StringBuilder();
            this.AddRandomText(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Adds generated random text into the specified string builder.
        /// </summary>
        public void AddRandomText(StringBuilder sb)
        {
            // Initialise the random generator with weights, if some were specified.
            if (this.LettersWeights != null)
            {
                // Weights are indexed by position in Letters. A shorter array makes some letters
                // impossible, and a longer one can give an index past the end of Letters.
                randomForLetters.ItemsWeights = this.LettersWeights;
            }
            else
            {
                // Empty Letters gives an empty weights array. That is harmless because
                // AddRandomWord returns before drawing a letter.
                randomForLetters.ItemsWeights = RandomWithWeights.GetUniformWeigths(this.Letters.Length);
            }

            // Generate the text.
            uppercaseCharacter = true;

            // The upper bound of Random.Next is exclusive, so the defaults give 3 to 9 sentences.
            // SentencesMin greater than SentencesMax throws.
            int sentencesCount = random.Next(this.SentencesMin, this.SentencesMax);
            for (int i = 0; i < sentencesCount; i++)
            {
                bool isLastSentence = i == (sentencesCount - 1);
                this.AddRandomSentence(sb, isLastSentence);
            }
        }

        /// <summary>
        /// Adds next generated text sentence.
        /// </summary>
        private void AddRandomSentence(StringBuilder sb, bool isLastSentence)
        {
            bool lastWordGenerateWasNumber = false;
            // The exclusive upper bound gives 3 to 7 words with the defaults.
            int wordsCount = random.Next(this.WordsInSentenceMin, this.WordsInSentenceMax);
            bool firstGenerateRunInSentence = true;

            for (int i = 0; i < wordsCount; i++)
            {
                // A number is never the first word of a sentence nor right after another number.
                // Otherwise the chance is 1 in WordsToNumbersRelation (1 in 10).
                bool generateNumber = this.Numbers.Length > 0 && !firstGenerateRunInSentence && !lastWordGenerateWasNumber && random.Next(this.WordsToNumbersRelation) == 0;

                if (this.Letters.Length == 0 && this.Numbers.Length > 0)
                {
                    // With numerals only, every word is a number, including the first one.
                    generateNumber = true;
                }

                if (generateNumber)
                {
                    if (this.AddRandomNumbers(sb))
                    {
                        lastWordGenerateWasNumber = true;
                        firstGenerateRunInSentence = false;
                    }
                }
                else
                {
                    if (this.AddRandomWord(sb))
                    {
                        lastWordGenerateWasNumber = false;
                        firstGenerateRunInSentence = false;
                    }
                }

                // The last word must not be followed by a comma
                bool mustNotHaveComma = i == wordsCount - 1;

                // At the end of the sentence are no commas
                bool isAfterLastWord = i == wordsCount - 1;

                // A comma follows a non-final word with a chance of 1 in CommaToNonCommaRelation
                // (1 in 5).
                if (this.canUseComma && !mustNotHaveComma && !isAfterLastWord && random.Next(this.CommaToNonCommaRelation) == 0)
                {
                    sb.Append(",");
                    lastCharacterWasSpace = false;
                }

                // The flag prevents a second space when the previous word added nothing.
                if (!isAfterLastWord && !lastCharacterWasSpace)
                {
                    // Separate words using space.
                    sb.Append(' ');
                    lastCharacterWasSpace = true;
                }
            }

            // At the end of a sentence (interpunction)
            bool sentenceEndingAdded = this.AddRandomSentenceEndingInterpunction(sb);
            // The space between sentences is added only after a terminator. Without '.' and '?',
            // sentences run together.
            if (!isLastSentence & sentenceEndingAdded)
            {
                sb.Append(' ');
            }
        }

        /// <summary>
        /// Adds next generated text word.
        /// </summary>
        private bool AddRandomWord(StringBuilder sb)
        {
            // Do not generate words when no words can be generated.
            if (string.IsNullOrEmpty(this.Letters))
            {
                return false;
            }

            // Generate the word.
            var characters = random.Next(this.LettersInWordMin, this.LettersInWordMax);

            // The exclusive upper bound gives 1 to 8 letters with the defaults.
            for (int i = 0; i < characters; i++)
            {
                this.AddRandomLetter(sb, uppercaseCharacter);
                // Only the first letter after a sentence ending is uppercase. The flag is set
                // again when '.' or '?' is appended.
                uppercaseCharacter = false;
            }

            lastCharacterWasSpace = false;
            return true;
        }

        /// <summary>
        /// Adds next generated text letter.
        /// </summary>
        /// <param name="upperCase">True if the letter should be upper case.</param>
        private void AddRandomLetter(StringBuilder sb, bool upperCase)
        {
            int index = randomForLetters.NextItemIndex();

            // Upper case, no upper case?
            if (upperCase)
            {
                sb.Append(this.Letters[index].ToString().ToUpperLocalized(this.SpecialCasesHandling));
            }
            else
            {
                sb.Append(this.Letters[index]);
            }
        }

        /// <summary>
        /// Adds next generated number.
        /// </summary>
        private bool AddRandomNumbers(StringBuilder sb)
        {
            // Do not generate number when no numerals can be generated.
            if (string.IsNullOrEmpty(this.Numbers))
            {
                return false;
            }

            // A number uses up the uppercase flag, so a word after it starts lowercase.
            uppercaseCharacter = false;

            // Generate the number.
            var places = random.Next(NumeralsInNumberMin, this.NumeralsInNumberMax);

            for (int i = 0; i < places; i++)
            {
                // Digits are uniform and ignore LettersWeights. The exclusive bound gives 1 to 5
                // digits.
                char digit = this.Numbers[random.Next(this.Numbers.Length)];
                sb.Append(digit);
            }

            lastCharacterWasSpace = false;
            return true;
        }

        /// <summary>
        /// Adds new sentence ending interpunction.
        /// Returns true if an interpunction was added, false otherwise.
        /// </summary>
        private bool AddRandomSentenceEndingInterpunction(StringBuilder sb)
        {
            char? character = null;

            // Period and questionmark are allowed...
            if (this.canUsePeriod && this.canUseQuestionmark)
            {
                // Output a dot or questionmark (in one of 6 cases).
                int classicOrOneShot = this.random.Next(6);
                // '?' with a chance of 1 in 6, '.' otherwise.
                character = (classicOrOneShot == 0) ? '?' : '.';
            }
            // Only question mark is allowed...
            else if (this.canUseQuestionmark)
            {
                character = '?';
            }
            // Only period is allowed...
            else if (this.canUsePeriod)
            {
                character = '.';
            }

            if (character != null)
            {
                sb.Append(character.Value);
                // The next sentence starts with an uppercase letter.
                this.uppercaseCharacter = true;
                this.lastCharacterWasSpace = false;
            }

            return character != null;
        }
    }
}
