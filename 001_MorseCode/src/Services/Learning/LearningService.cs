/*
 * Runs a Morse code quiz over the items of a learning level. It picks the next item by weighted
 * random draw, asks it in one of two directions, times the answer and records each result in a
 * history list. Per-character weights are keyed by item Meaning and seeded at 3, or at 6 for items
 * new in a course level. Correct answers lower a weight, wrong answers raise it, and recently
 * asked items are damped before each draw. Callers go through StartWithLevel, then
 * GenerateQuestion, then QuestionHasBeenFullyPresented to start timing, then EvaluateAnswer or the
 * timeout path, and GetResults at the end. When every weight reaches zero, a new cycle reseeds
 * them from the larger of the default and the old value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.Services.LinguisticTools;
using MorseCode.ValueConverters;
using Xamarin.Forms;

namespace MorseCode.Services.Learning
{
    public class LearningService
    {
        /// <summary>
        /// Selects how EnsureWeightsForCharactersAreInitialized combines weights carried over from
        /// earlier with the default weight of an item.
        /// </summary>
        private enum PreviousCycleWeightsMode
        {
            /// <summary>
            /// Takes the carried weight as it is; StartWithLevel relies on this when restoring
            /// supplied weights.
            /// </summary>
            UsePreviousWeightsWhenPossible,
            /// <summary>
            /// Used by StartNewLearningCycle: an item that fell to 0 comes back at its default of 3
            /// or 6, while an item still at 9 keeps 9.
            /// </summary>
            MaximumOfDefaultAndPreviousWeigts
        }

        public LearningLevel LearningLevel { get; private set; }

        public Question CurrentQuestion { get; private set; }
        /// <summary>
        /// Hands out the live list, so anything a caller changes in it also changes the counts and
        /// the recency damping.
        /// </summary>
        public List<AnsweredQuestion> History { get { return history; } }

        /// <summary>
        /// With Both, GenerateQuestion chooses the direction per question instead of fixing it.
        /// </summary>
        public GenerateQuestionType GerateQuestionType { get; set; } = GenerateQuestionType.Both;

        /// <summary>
        /// Keyed by item Meaning. Restart sets it to null, and it stays null until the next
        /// initialization.
        /// </summary>
        public WeightsForCharactersDictionary WeightsForCharacters { get; private set; }

        /// <summary>
        /// Recounted over the whole history on every read.
        /// </summary>
        public int CorrectAnswersCount { get { return History.Count(aq => aq.IsCorrect); } }
        public int IncorrectAnswersCount { get { return History.Count(aq => !aq.IsCorrect); } }
        /// <summary>
        /// Entries added by this class always carry an AnswerTime, falling back to zero when the
        /// stopwatch had no time, so timeouts count in the average.
        /// </summary>
        public TimeSpan AverageAnswerTime { get { return History.Where(h => h.AnswerTime != null).Select(h => h.AnswerTime.Value).Average(); } }

        /// <summary>
        /// Replaces '/' in Morse text that is displayed or compared. Typed answers and stored codes
        /// are both run through it, so they match.
        /// </summary>
        public string CharacterSeparator { get; set; } = "/";

        /// <summary>
        /// Filled by EvaluateAnswer and by the timeout path; recency damping and direction choice
        /// read its last entries.
        /// </summary>
        List<AnsweredQuestion> history = new List<AnsweredQuestion>();

        Random random = new Random();

        /// <summary>
        /// Runs from QuestionHasBeenFullyPresented until the answer is evaluated; cleared for each
        /// new question and after each evaluation.
        /// </summary>
        ActivityStopwatch answerStopwatch = new ActivityStopwatch();

        /// <summary>
        /// Stops a second presentation report from starting the stopwatch again.
        /// </summary>
        bool currentQuestionHasBeenFullyPresented;

        /// <summary>
        /// Multipliers for the most recent distinct items, index 0 being the last one asked.
        /// Example: the second most recent item with weight 6 becomes ceil(0.3 × 6) = 2 for this
        /// draw only.
        /// </summary>
        double[] coefficientsForMostRecentCharacters = new double[] { 0.1, 0.3, 0.5, 0.6, 0.8 };

        /// <summary>
        /// Weights are not built here; the first GenerateQuestion builds them lazily through
        /// GetRandomIndexGenerator.
        /// </summary>
        public LearningService(LearningLevel learningLevel)
        {
            LearningLevel = learningLevel;
        }

        public void PauseStopwatch()
        {
            answerStopwatch.PauseStopwatch();
        }

        public void ResumeStopwatch()
        {
            answerStopwatch.ResumeStopwatch();
        }

        /// <summary>
        /// Restart must run first so that no weights or history from an earlier level survive. The
        /// new dictionary is then seeded from the supplied weights wherever they have the item's
        /// Meaning.
        /// </summary>
        public void StartWithLevel(LearningLevel learningLevel, WeightsForCharactersDictionary weightsForCharacters)
        {
            Restart();
            LearningLevel = learningLevel;
            EnsureWeightsForCharactersAreInitialized(3, 6, weightsForCharacters);
            PrintWeights();
        }

        /// <summary>
        /// Keeps history and existing weights; only items not yet in the dictionary get their
        /// default.
        /// </summary>
        public void GoToNextLevel(LearningLevel newLevel)
        {
            LearningLevel = newLevel;
            EnsureWeightsForCharactersAreInitialized(3, 6, null);
        }

        /// <summary>
        /// Clearing history also resets recency damping and direction alternation.
        /// </summary>
        private void Restart()
        {
            CurrentQuestion = null;
            WeightsForCharacters = null;
            answerStopwatch.Clear();
            History.Clear();
        }

        /// <summary>
        /// Throws if the level has no items. After drawing an item it fixes the direction, clears
        /// the stopwatch and resets the presented flag, so timing starts only when
        /// QuestionHasBeenFullyPresented is called.
        /// </summary>
        public Question GenerateQuestion()
        {
            if (LearningLevel?.Items == null || LearningLevel.Items.Count == 0)
            {
                throw new Exception("To generate a question, LearningLevel with non-empty list of codes muset be set.");
            }

            var morseCodeItem = GetRandomMorseCodeItem();

            GenerateQuestionType type = GerateQuestionType;
            if (type == GenerateQuestionType.Both)
            {
                // If the same item comes up twice in a row, the direction is flipped so the repeat
                // is not the identical question.
                if (morseCodeItem.Meaning != GetLastMorseCodeItem()?.Meaning)
                {
                    type = GetRandomQuestionType();
                }
                else
                {
                    type = GetDifferentQuestionTypeThanTheLastOne();
                }
            }
            if (type == GenerateQuestionType.TextToMorse)
            {
                // Shows the Meaning and expects the code; the displayed answer uses
                // CharacterSeparator.
                CurrentQuestion = new Question
                {
                    QuestionType = QuestionType.TextToMorse,
                    Text = morseCodeItem.Meaning,
                    CorrectAnswer = morseCodeItem.MorseCode,
                    CorrectAnswerForDisplay = ChangeCharactersSeparator(morseCodeItem.MorseCode),
                    Item = morseCodeItem
                };
            }
            else
            {
                // Shows the code and expects the Meaning, also accepting MeaningClosingForm as an
                // alternative.
                CurrentQuestion = new Question
                {
                    QuestionType = QuestionType.MorseToText,
                    Text = morseCodeItem.MorseCode,
                    CorrectAnswer = morseCodeItem.Meaning,
                    CorrectAnswerForDisplay = morseCodeItem.Meaning,
                    AlternativeCorrectAnswer = morseCodeItem.MeaningClosingForm,
                    Item = morseCodeItem
                };
            }

            answerStopwatch.Clear();

            currentQuestionHasBeenFullyPresented = false;

            return CurrentQuestion;
        }

        /// <summary>
        /// Only the first call for a question starts the stopwatch; later calls return at once.
        /// </summary>
        public void QuestionHasBeenFullyPresented()
        {
            if (currentQuestionHasBeenFullyPresented)
            {
                return;
            }
            answerStopwatch?.Start();
            currentQuestionHasBeenFullyPresented = true;
        }

        /// <summary>
        /// With no current question or an empty answer, it returns false and records nothing, so an
        /// empty submission is not counted as wrong. Otherwise the entry is added to history before
        /// the weights are updated.
        /// </summary>
        public bool EvaluateAnswer(string? answer)
        {
            if (string.IsNullOrEmpty(CurrentQuestion?.Text))
            {
                return false;
            }
            if (string.IsNullOrEmpty(answer))
            {
                return false;
            }

            var isCorrect = IsAnswerCorrect(answer);

            // The time falls back to zero when the stopwatch was never started, for example when
            // the question was not reported as presented.
            History.Add(new AnsweredQuestion { Question = CurrentQuestion, UserAnswer = answer, IsCorrect = isCorrect, AnswerTime = answerStopwatch.Time ?? TimeSpan.Zero });
            answerStopwatch.Clear();
            try
            {
                UpdateWeightForAnsweredItem(CurrentQuestion, answer, isCorrect);
            }
            catch (Exception ex)
            {
            }

            return isCorrect;
        }

        /// <summary>
        /// Records an incorrect entry with an empty answer and raises the asked item's weight,
        /// without returning a result.
        /// </summary>
        public void EvaluateAnswerAsIncorrectBecauseOfTimeout()
        {
            if (string.IsNullOrEmpty(CurrentQuestion?.Text))
            {
                return;
            }

            History.Add(new AnsweredQuestion { Question = CurrentQuestion, UserAnswer = string.Empty, IsCorrect = false, AnswerTime = answerStopwatch.Time ?? TimeSpan.Zero });
            answerStopwatch.Clear();
            try
            {
                UpdateWeightForAnsweredItem(CurrentQuestion, String.Empty, false);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Normalizes the answer and the expected values according to the question direction, then
        /// requires exact equality with either the correct or the alternative answer. Example: " A
        /// " in a MorseToText question becomes "a" and matches "A". It records nothing, so it can
        /// be used for live checking.
        /// </summary>
        public bool IsAnswerCorrect(string answer)
        {
            if (string.IsNullOrEmpty(CurrentQuestion?.Text))
            {
                return false;
            }
            if (string.IsNullOrEmpty(answer))
            {
                return false;
            }

            string answerNormalized, correctAnswer, correctAnswerAlternative;

            if (CurrentQuestion.QuestionType == QuestionType.MorseToText)
            {
                answerNormalized = NormalizePlainText(answer);
                correctAnswer = NormalizePlainText(CurrentQuestion.CorrectAnswer);
                correctAnswerAlternative = NormalizePlainText(CurrentQuestion.AlternativeCorrectAnswer);
            }
            else
            {
                answerNormalized = NormalizeMorseCode(answer);
                correctAnswer = NormalizeMorseCode(CurrentQuestion.CorrectAnswer);
                correctAnswerAlternative = NormalizeMorseCode(CurrentQuestion.AlternativeCorrectAnswer);
            }

            var isCorrect = answerNormalized == correctAnswer || answerNormalized == correctAnswerAlternative;

            return isCorrect;
        }

        /// <summary>
        /// Prefix test using the current culture, ignoring case. Example: a typed ".-" is the
        /// beginning of ".-..". An empty alternative is skipped, because every string starts with
        /// an empty one.
        /// </summary>
        public bool IsBeginningOfCorrectAnswer(string answer)
        {
            if (string.IsNullOrEmpty(CurrentQuestion?.Text))
            {
                return false;
            }
            if (string.IsNullOrEmpty(answer))
            {
                return false;
            }

            string answerNormalized, correctAnswer, correctAnswerAlternative;

            if (CurrentQuestion.QuestionType == QuestionType.MorseToText)
            {
                answerNormalized = NormalizePlainText(answer);
                correctAnswer = NormalizePlainText(CurrentQuestion.CorrectAnswer);
                correctAnswerAlternative = NormalizePlainText(CurrentQuestion.AlternativeCorrectAnswer);
            }
            else
            {
                answerNormalized = NormalizeMorseCode(answer);
                correctAnswer = NormalizeMorseCode(CurrentQuestion.CorrectAnswer);
                correctAnswerAlternative = NormalizeMorseCode(CurrentQuestion.AlternativeCorrectAnswer);
            }

            var isCorrect = correctAnswer.StartsWith(answerNormalized, StringComparison.CurrentCultureIgnoreCase) ||
                (!string.IsNullOrEmpty(correctAnswerAlternative) && correctAnswerAlternative.StartsWith(answerNormalized, StringComparison.CurrentCultureIgnoreCase));

            return isCorrect;
        }

        /// <summary>
        /// Builds a new generator on every call. It shares this instance's Random and draws from
        /// the current level's items and from the items of all levels.
        /// </summary>
        public string[] GetPossibleAnswers()
        {
            var possibleAnswersGenerator = new PossibleAnswersGenerator(LearningLevel.Items, LearningLevel.ItemsInAlllLevels, CharacterSeparator, random);
            return possibleAnswersGenerator.GetPossibleAnswers(CurrentQuestion);
        }

        /// <summary>
        /// Sorts the freshly returned array in place.
        /// </summary>
        public string[] GetPossibleAnswersOrderedAlphabetically()
        {
            var possibleAnswers = GetPossibleAnswers();
            Array.Sort(possibleAnswers, CompareAnswersByAlphabeticalOrder);
            return possibleAnswers;
        }

        /// <summary>
        /// Text answers use the default string comparison. Morse answers map '.' to '0' and '-' to
        /// '1', so dots sort before dashes whatever the culture does with punctuation: ".-" becomes
        /// "01" and sorts before "-.", which becomes "10".
        /// </summary>
        private int CompareAnswersByAlphabeticalOrder(string x, string y)
        {
            if (CurrentQuestion.QuestionType == QuestionType.MorseToText)
            {
                return string.Compare(x, y);
            }

            return string.Compare(x.Replace(".", "0").Replace("-", "1"), y.Replace(".", "0").Replace("-", "1"));
        }

        /// <summary>
        /// Builds weights aligned with Items, damps the recent items and draws an index. If every
        /// weight is then zero, it starts a new cycle and rebuilds and damps again. After
        /// reseeding, every weight is at least 3, and damping leaves at most the newest item at
        /// zero.
        /// </summary>
        private MorseCodeItem GetRandomMorseCodeItem()
        {
            if (LearningLevel?.Items == null || LearningLevel.Items.Count == 0)
            {
                throw new Exception("To generate a question, Learning level must be set.");
            }

            RandomWithWeights randomIndexGenerator = GetRandomIndexGenerator();
            DecreaseWeightsForCharactersThatAppearedRecently(randomIndexGenerator);

            if (!AtLeastOneWeightIsNonZero(randomIndexGenerator))
            {
                StartNewLearningCycle();
                randomIndexGenerator = GetRandomIndexGenerator();
                DecreaseWeightsForCharactersThatAppearedRecently(randomIndexGenerator);
            }

            PrintWeights(randomIndexGenerator);

            int item_index = randomIndexGenerator.NextItemIndex();

            return LearningLevel.Items[item_index];
        }

        private bool AtLeastOneWeightIsNonZero(RandomWithWeights randomIndexGenerator)
        {
            return randomIndexGenerator.ItemsWeights.Any(w => w > 0);
        }

        /// <summary>
        /// Creates the dictionary if it is missing and adds only the items it lacks; existing
        /// entries are never touched. Example for an item new in a course level: default 6, carried
        /// 2 gives 2 in UsePreviousWeightsWhenPossible mode and 6 in Maximum mode, and a carried 14
        /// is capped to 10.
        /// </summary>
        private void EnsureWeightsForCharactersAreInitialized(int defaultWeight, int defaultWeightForNewItems, WeightsForCharactersDictionary? weightsForCharactersFromPreviousCycle, PreviousCycleWeightsMode previousCycleWeightsMode = PreviousCycleWeightsMode.UsePreviousWeightsWhenPossible)
        {
            if (WeightsForCharacters == null)
            {
                WeightsForCharacters = new WeightsForCharactersDictionary();
            }

            foreach (var item in LearningLevel.Items)
            {
                // Items that share a Meaning share one weight.
                if (!WeightsForCharacters.ContainsKey(item.Meaning))
                {
                    int defaultWeightForCurrentItem = (LearningLevel.IsPartOfCourse && LearningLevel.ItemsNewInThisLevel.Any(newItem => newItem.Meaning == item.Meaning))
                        ? defaultWeightForNewItems
                        : defaultWeight;

                    int weightForCharacter = defaultWeightForCurrentItem;
                    if (weightsForCharactersFromPreviousCycle != null && weightsForCharactersFromPreviousCycle.ContainsKey(item.Meaning))
                    {
                        switch (previousCycleWeightsMode)
                        {
                            case PreviousCycleWeightsMode.UsePreviousWeightsWhenPossible:
                                weightForCharacter = weightsForCharactersFromPreviousCycle[item.Meaning];
                                break;

                            case PreviousCycleWeightsMode.MaximumOfDefaultAndPreviousWeigts:
                                weightForCharacter = Math.Max(weightForCharacter, weightsForCharactersFromPreviousCycle[item.Meaning]);                                
                                break;
                            
                            default:
                                throw new ApplicationException($"Unsupported value of {nameof(previousCycleWeightsMode)}: {previousCycleWeightsMode}");
                        }
                    }
                    if (weightForCharacter > 10)
                    {
                        weightForCharacter = 10;
                    }

                    WeightsForCharacters.Add(item.Meaning, weightForCharacter);
                }
            }
        }

        /// <summary>
        /// The old dictionary is dropped, so every item of the current level is reseeded from the
        /// larger of its default and its old weight. Entries for items outside the level are not
        /// carried over.
        /// </summary>
        private void StartNewLearningCycle()
        {
            var oldWeightsForCharacters = this.WeightsForCharacters;
            this.WeightsForCharacters = null;
            EnsureWeightsForCharactersAreInitialized(3, 6, oldWeightsForCharacters, PreviousCycleWeightsMode.MaximumOfDefaultAndPreviousWeigts);
        }

        /// <summary>
        /// A correct answer lowers the asked item's weight by 1. A wrong answer raises it by 2 and
        /// raises by 1 the item the user gave instead. Example: weight 3 answered wrongly becomes
        /// 5.
        /// </summary>
        private void UpdateWeightForAnsweredItem(Question question, string userAnswer, bool isCorrect)
        {
            if (WeightsForCharacters == null)
            {
                return;
            }
            // Both branches yield the item Meaning: the shown text for TextToMorse and the
            // expected answer for MorseToText.
            var questionText = question.QuestionType == QuestionType.TextToMorse ? question.Text : question.CorrectAnswer;

            if (isCorrect)
            {
                TryModifyWeightForCharacter(questionText, -1);
            }
            else
            {
                TryModifyWeightForCharacter(questionText, 2);

                // The confused item is raised too, so it is asked more often.
                var morseCodeItemSelectedByUserAsAnswer = TryFindMorseCodeItemForAnswer(userAnswer, question.QuestionType);
                if (morseCodeItemSelectedByUserAsAnswer != null)
                {
                    TryModifyWeightForCharacter(morseCodeItemSelectedByUserAsAnswer.Meaning, 1);
                }                
            }
        }

        /// <summary>
        /// Unknown keys are ignored, and the result is clamped to the range 0 to 10.
        /// </summary>
        private void TryModifyWeightForCharacter(string character, int add)
        {
            if (WeightsForCharacters.ContainsKey(character))
            {
                int weightForCharacter = WeightsForCharacters[character];

                weightForCharacter += add;

                if (weightForCharacter < 0)
                {
                    weightForCharacter = 0;
                }
                if (weightForCharacter > 10)
                {
                    weightForCharacter = 10;
                }

                WeightsForCharacters[character] = weightForCharacter;
            }
        }

        /// <summary>
        /// Initializes weights first, so items added to the level get their defaults before being
        /// copied. The array is indexed like LearningLevel.Items, which NextItemIndex results are
        /// later applied to.
        /// </summary>
        private RandomWithWeights GetRandomIndexGenerator()
        {
            RandomWithWeights randomIndexGenerator = new RandomWithWeights();

            randomIndexGenerator.ItemsWeights = new int[LearningLevel.Items.Count];

            EnsureWeightsForCharactersAreInitialized(3, 6, null);

            for (int i = 0; i < LearningLevel.Items.Count; i++)
            {
                var meaning = LearningLevel.Items[i].Meaning;
                if (WeightsForCharacters.ContainsKey(meaning))
                {
                    randomIndexGenerator.ItemsWeights[i] = WeightsForCharacters[meaning];
                }
                else
                {
                    randomIndexGenerator.ItemsWeights[i] = 0;
                }
            }

            return randomIndexGenerator;
        }

        private void PrintWeights(RandomWithWeights random)
        {
            if (random.ItemsWeights.Length != LearningLevel.Items.Count)
            {
                throw new Exception($"Different number of items: {random.ItemsWeights.Length} vs. {LearningLevel.Items.Count}");
            }

            var text = new StringBuilder();
            for (int i = 0; i < LearningLevel.Items.Count; i++)
            {
                if (i > 0)
                {
                    text.Append(", ");
                }
                text.Append($"{LearningLevel.Items[i].Meaning}: {random.ItemsWeights[i]}");
            }
            text.ToString();
        }

        private void PrintWeights()
        {
            var random = GetRandomIndexGenerator();
            PrintWeights(random);
        }

        /// <summary>
        /// Changes only this draw's array, not the stored weights. It runs only with some history
        /// and at least two items, and it damps at most Items.Count − 1 items so that at least one
        /// item keeps its weight. Example: with 3 items, at most the 2 most recent distinct items
        /// are damped.
        /// </summary>
        private void DecreaseWeightsForCharactersThatAppearedRecently(RandomWithWeights random)
        {
            if (History != null && History.Count > 0 && LearningLevel.Items.Count > 1)
            {
                var text = new StringBuilder();

                int recentHistoryItemsCount = Math.Min(coefficientsForMostRecentCharacters.Length, LearningLevel.Items.Count - 1);                

                var recentCharactersIndices = GetUniqueRecentCharactersIndicesFromHistory(recentHistoryItemsCount);

                for (int i = 0; i < recentCharactersIndices.Count; i++)
                {
                    var charactersIndex = recentCharactersIndices[i];

                    double decreaseCoefficient = coefficientsForMostRecentCharacters[i]; // decrease weight of the most recent items

                    var meaning = LearningLevel.Items[charactersIndex].Meaning;

                    // The newest item can be removed from the draw entirely.
                    if (i == 0)
                    {
                        if (this.GerateQuestionType != GenerateQuestionType.Both)
                        {
                            if (LearningLevel.Items.Count > 3 || this.random.Next(0, 5) > 0) // "L" in level 2 could produce trivial questions like "What is L in morse code" for 5 times in a row - let it happen only 20% of them
                            {
                                // for questions that always have the same format (TextToMorse or MorseToText), set weight to zero to prevent showing the same answer type many many times (like u/n)
                                decreaseCoefficient = 0;
                            }
                        }
                        // The existing comment's three-in-a-row rule applies whatever the question
                        // type setting is.
                        if (LastTwoQuestionsWithSameCharacter())
                        {
                            // prevent showing the same character three times in a row
                            decreaseCoefficient = 0;
                        }
                    }                    

                    var originalWeight = random.ItemsWeights[charactersIndex];
                    // Ceiling keeps a nonzero weight at least 1 unless the coefficient is 0: 0.1 ×
                    // 3 = 0.3 becomes 1.
                    var newWeight = (int)Math.Ceiling(decreaseCoefficient * originalWeight);
                    random.ItemsWeights[charactersIndex] = newWeight;
                    text.Append($"{meaning}: {originalWeight} -> {newWeight}, ");
                }
            }
        }

        /// <summary>
        /// Compares the level indices of the last two questions. Two questions whose items are not
        /// found both map to -1 and count as the same.
        /// </summary>
        private bool LastTwoQuestionsWithSameCharacter()
        {
            if (History != null && History.Count >= 2)
            {
                var question = History[History.Count - 1].Question;
                var questionIndex = QuestionToLearningLevelItemIndex(question);

                var previousQuestion = History[History.Count - 2].Question;
                var previousQuestionIndex = QuestionToLearningLevelItemIndex(previousQuestion);

                if (questionIndex == previousQuestionIndex)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when there is no history; GenerateQuestion then compares against a null
        /// Meaning.
        /// </summary>
        private MorseCodeItem GetLastMorseCodeItem()
        {
            if (History != null && History.Count > 0)
            {
                return History[History.Count - 1].Question.Item;
            }
            return null;
        }

        private GenerateQuestionType GetDifferentQuestionTypeThanTheLastOne()
        {
            return GetLastQuestionType() == QuestionType.MorseToText ? GenerateQuestionType.TextToMorse : GenerateQuestionType.MorseToText;
        }

        /// <summary>
        /// Reads the last entry without checking; GenerateQuestion calls it only after the drawn
        /// item matched the last item's Meaning.
        /// </summary>
        private QuestionType GetLastQuestionType()
        {
            return History[History.Count - 1].Question.QuestionType;
        }

        /// <summary>
        /// Walks the last N entries from newest to oldest, skipping duplicates and items that are
        /// not found. Example: history ending E, T, E with N = 3 gives [E, T], so fewer than N
        /// indices can come back.
        /// </summary>
        private List<int> GetUniqueRecentCharactersIndicesFromHistory(int recentHistoryItemsCount)
        {
            var result = new List<int>();

            if (History != null && History.Count > 0)
            {
                int minIndex = (History.Count > recentHistoryItemsCount) ? History.Count - recentHistoryItemsCount : 0;
                int maxIndex = History.Count - 1;
                for (int i = maxIndex; i >= minIndex; i--)
                {
                    var question = History[i].Question;
                    var questionIndex = QuestionToLearningLevelItemIndex(question);

                    if (questionIndex >= 0 && !result.Contains(questionIndex))
                    {
                        result.Add(questionIndex);
                    }                    
                }
            }

            return result;
        }

        /// <summary>
        /// Each direction with equal chance.
        /// </summary>
        private GenerateQuestionType GetRandomQuestionType()
        {
            return random.Next(0, 2) == 0 ? GenerateQuestionType.TextToMorse : GenerateQuestionType.MorseToText;
        }

        /// <summary>
        /// Trims and lowercases, maps the dotless i to i, standardizes Arabic letters and maps the
        /// double-acute ő and ű to ö and ü. Null stays null, so a missing alternative never equals
        /// a real answer.
        /// </summary>
        private string NormalizePlainText(string text)
        {
            if (text == null)
            {
                return null;
            }
            return text.Trim().ToLower().Replace("ı", "i").StandardizeArabicLetters().Replace("ő", "ö").Replace("Ő", "Ö").Replace("ű", "ü").Replace("Ű", "Ü");
        }

        /// <summary>
        /// Trims, unifies whitespace except newlines and slash characters, applies
        /// CharacterSeparator, converts dots and dashes to the program's representation, then
        /// applies the separator again. Null or empty input is returned unchanged.
        /// </summary>
        private string NormalizeMorseCode(string morseCodeText)
        {
            if (string.IsNullOrEmpty(morseCodeText))
            {
                return morseCodeText;
            }

            var normalizedText = morseCodeText.Trim().UnifyWhiteSpacesExceptForNewLines().UnifySlashes().Replace('/'.ToString(), CharacterSeparator);

            normalizedText = PeriodsToDotsConverter.ConvertDotsAndDashesToProgramRepresentation(normalizedText);

            return ChangeCharactersSeparator(normalizedText);
        }

        /// <summary>
        /// Null passes through as null.
        /// </summary>
        private string ChangeCharactersSeparator(string? morseCodeText)
        {
            return morseCodeText?.Replace('/'.ToString(), CharacterSeparator);
        }

        /// <summary>
        /// Matches by code for MorseToText and by Meaning for TextToMorse; returns -1 when nothing
        /// matches.
        /// </summary>
        private int QuestionToLearningLevelItemIndex(Question question)
        {
            if (question.QuestionType == QuestionType.MorseToText)
            {
                return LearningLevel.Items.FindIndex(c => NormalizeMorseCode(c.MorseCode) == NormalizeMorseCode(question.Text));
            }
            else
            {
                return LearningLevel.Items.FindIndex(c => NormalizePlainText(c.Meaning) == NormalizePlainText(question.Text));
            }
        }

        /// <summary>
        /// Finds the item whose normalized Meaning or code equals the user's answer, or returns
        /// null if none does.
        /// </summary>
        private MorseCodeItem? TryFindMorseCodeItemForAnswer(string userAnswer, QuestionType questionType)
        {
            if (questionType == QuestionType.MorseToText)
            {
                var userAnswerNormalized = NormalizePlainText(userAnswer);
                return LearningLevel.Items.FirstOrDefault(item => NormalizePlainText(item.Meaning) == userAnswerNormalized);
            }
            
            var userAnwerNormalized = NormalizeMorseCode(userAnswer);
            return LearningLevel.Items.FirstOrDefault(item => NormalizeMorseCode(item.MorseCode) == userAnwerNormalized);
        }

        /// <summary>
        /// Gathers the item's entries from both directions: MorseToText ones first, then
        /// TextToMorse ones.
        /// </summary>
        private List<AnsweredQuestion> GetHistoryForMorseCode(MorseCodeItem morseCodeItem)
        {
            var result = new List<AnsweredQuestion>();
            var normalizedMorseCode = NormalizeMorseCode(morseCodeItem.MorseCode);

            var resultsFromMorseCodeToMeaningQuestions = History
                .Where(h => h.Question.QuestionType == QuestionType.MorseToText && NormalizeMorseCode(h.Question.Text) == normalizedMorseCode);
            result.AddRange(resultsFromMorseCodeToMeaningQuestions);

            var normalizedMeaning = NormalizePlainText(morseCodeItem.Meaning);
            var resultsFromMeaningToMorseCodeQuestions = History
                .Where(h => h.Question.QuestionType == QuestionType.TextToMorse && NormalizePlainText(h.Question.Text) == normalizedMeaning);
            result.AddRange(resultsFromMeaningToMorseCodeQuestions);

            return result;
        }

        /// <summary>
        /// Items never asked keep zero counts and a default average time.
        /// </summary>
        private List<LearningSessionResultItem> GetResultsForEachMorseCode()
        {
            var result = new List<LearningSessionResultItem>(LearningLevel.Items.Count);

            foreach (var item in LearningLevel.Items)
            {
                var historyForMorseCode = GetHistoryForMorseCode(item);
                var learningSessionResultItem = new LearningSessionResultItem { Character = item.Meaning, CharacterGroup = item.Group };
                if (historyForMorseCode != null && historyForMorseCode.Count > 0)
                {
                    learningSessionResultItem.CorrectlyAnswered = historyForMorseCode.Count(r => r.IsCorrect);
                    learningSessionResultItem.IncorrectlyAnswered = historyForMorseCode.Count(r => !r.IsCorrect);
                    learningSessionResultItem.AverageAnswerTime = historyForMorseCode.Where(h => h.AnswerTime != null).Select(h => h.AnswerTime.Value).Average();
                }
                result.Add(learningSessionResultItem);
            }
            return result;
        }

        /// <summary>
        /// Totals come from the whole history; the completion time comes from
        /// DateTimeService.SafeNow.
        /// </summary>
        public LearningSessionResult GetResults(TimeSpan learningTime)
        {
            return new LearningSessionResult
            {
                SessionCompleted = DateTimeService.SafeNow,
                CorrectAnswersCount = CorrectAnswersCount,
                IncorrectAnswersCount = IncorrectAnswersCount,
                AverageAnswerTime = AverageAnswerTime,
                LearningTime = learningTime,
                Items = GetResultsForEachMorseCode()
            };
        }
    }
}
