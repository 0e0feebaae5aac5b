using System;
using System.Collections.Generic;
using System.Linq;
using MorseCode.Models;

namespace MorseCode.Services.Learning
{
    /// <summary>
    /// Builds the shuffled multiple-choice answers for one question from the characters of the
    /// current level.
    /// </summary>
    public class PossibleAnswersGenerator
    {
        public List<MorseCodeItem> ItemsInThisLevel { get; private set; } = new List<MorseCodeItem>();
        private List<MorseCodeItem> itemsInAlllLevels = new List<MorseCodeItem>();
        /// <summary>
        /// Write-only; the list is stored here and never read back.
        /// </summary>
        private List<MorseCodeItem> ItemsInAlllLevels { set => itemsInAlllLevels = value; }

        public string CharacterSeparator { get; private set; } = "/";

        // random for generation of possible answers
        private Random random;

        /// <summary>
        /// A seeded Random can be passed in to make the shuffles repeatable.
        /// </summary>
        public PossibleAnswersGenerator(List<MorseCodeItem> itemsInThisLevel, List<MorseCodeItem> itemsInAlllLevels, string characterSeparator, Random random = null)
        {
            // set in this level
            ItemsInThisLevel = itemsInThisLevel;

            // set in all levels
            ItemsInAlllLevels = itemsInAlllLevels;

            this.CharacterSeparator = characterSeparator;

            // init random
            this.random = random ?? new Random();
        }

        /// <summary>
        /// Gets up to 6 possible answers (correct answer + up to 5 possible false ones). Generated from the items in this level (given in constructor)
        /// The result is randomly shuffled!
        /// </summary>
        /// <returns>If the result is empty, there were some errors or the question doesn't have any items to generate from</returns>
        public string[] GetPossibleAnswers(Question question)
        {
            // if question doesn't exist or there are no more than one items (also block possible answers when there is only 1 item in this level)
            if (question == null || ItemsInThisLevel.Count <= 1) return new string[0];

            // list for possible answers
            var possibleAnswersList = new List<string>();

            // insert to the first position correct answer (in defined order of course)
            possibleAnswersList.Add(question.CorrectAnswer);

            // generate false answers, where correct answers are skipped
            var possibleFalseAnswersList = ItemsInThisLevel.Select(item => question.QuestionType == QuestionType.TextToMorse ? item.MorseCode : item.Meaning).Where(answer => answer != question.CorrectAnswer).ToList();

            // randomly shuffle possible false answers
            possibleFalseAnswersList = RandomShuffle(possibleFalseAnswersList, random);

            // take maximum 5 false answers, but depends on actual count of items
            int availableAnswersCount = 6 - possibleAnswersList.Count;
            // Caps the set at 6 answers: 1 correct plus up to 5 false. Example: with 4 items in
            // the level, only 3 false answers exist, so the result has 4 answers.
            int takeCountForFalseAnswers = Math.Min(possibleFalseAnswersList.Count, availableAnswersCount);
            var falsePossibleAnswersList = possibleFalseAnswersList.Take(takeCountForFalseAnswers).ToList();

            // add possible false answers to the main possible answers list
            possibleAnswersList.AddRange(falsePossibleAnswersList);

            // randomly shuffle all possible answers to make correct answer place totally random
            possibleAnswersList = RandomShuffle(possibleAnswersList, random);

            // change the characters separator in morse code if it is required
            if (question.QuestionType == QuestionType.TextToMorse)
            {
                // The separator swap runs after shuffling and is applied to the correct answer as
                // well, so it still matches the morse text shown with the question.
                for (int i = 0; i < possibleAnswersList.Count; i++)
                {
                    possibleAnswersList[i] = ChangeCharactersSeparator(possibleAnswersList[i]);
                }
            }

            // from list to array
            return possibleAnswersList.ToArray();
        }

        /// <summary>
        /// Changes the character separator in morse code text, because the default is '/' in all files, but it is set by user
        /// </summary>
        /// <param name="morseCodeText">Morse code text to change</param>
        /// <returns>Morse code with the character separator set by user</returns>
        private string ChangeCharactersSeparator(string morseCodeText)
        {
            // Only '/' is replaced. A null text passes through as null.
            return morseCodeText?.Replace('/'.ToString(), CharacterSeparator);
        }

        /// <summary>
        /// Does the random shuffle of strings in the list
        /// </summary>
        /// <param name="strings">List of strings to shuffle randomly</param>
        /// <param name="random">Instance of randomizer</param>
        private List<string> RandomShuffle(List<string> strings, Random random)
        {
            // The copy is drained so the caller's list is never modified.
            var tempSrings = new List<string>(strings);

            int stringsCount = strings.Count;
            var resultList = new List<string>(tempSrings.Count);

            // fill result list in random order
            for (int i = 0; i < stringsCount; i++)
            {
                // get random item from existing
                int randomIndex = tempSrings.Count == 1 ? 0 : random.Next(tempSrings.Count);
                // Each pick removes one element, so every element appears exactly once.
                // random.Next is skipped when only one element is left.
                resultList.Add(tempSrings[randomIndex]);
                tempSrings.RemoveAt(randomIndex);
            }

            return resultList;
        }
    }
}
