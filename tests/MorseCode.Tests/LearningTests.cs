/*
 * Drives the learning page to check a level-1 session with typed answers, moving to the next
 * level, a custom level that needs at least two characters, and multiple-choice questions. Tests
 * mix UI commands with direct access to the LearningViewModel, running its commands and most reads
 * through UiThread.Invoke. The expected answer is looked up among the current level's items: the
 * question text is matched against the Morse code or the meaning, depending on the question
 * direction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.StandIn;
using AndroidHost;
using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.Services.Learning;
using MorseCode.Services.Settings;
using MorseCode.ViewModels;
using Xunit;

namespace MorseCode.Tests
{
    public class LearningTests
    {
        /// <summary>
        /// The view model is the binding context of the page currently shown.
        /// </summary>
        private static LearningViewModel ViewModel(HostEngine host) => UiThread.Invoke(() => (LearningViewModel)host.CurrentPage.BindingContext);

        /// <summary>
        /// Polls up to 50 times with 100 ms pauses and fails the test if the text never appears.
        /// </summary>
        private static string WaitFor(HostEngine host, string text)
        {
            string screen = "";
            for (int i = 0; i < 50 && !screen.Contains(text); i++)
            {
                screen = host.Run("screen");
                Thread.Sleep(100);
            }
            Assert.Contains(text, screen);
            return screen;
        }

        /// <summary>
        /// Starts at level 1, raises the level by tapping "&gt;" levelsUp times, picks direction
        /// and answer mode, then confirms the new-level dialog that opens with the session.
        /// </summary>
        private static HostEngine StartSession(string direction, string answers, int levelsUp = 0)
        {
            var host = TestPhone.StartApp();
            host.Run("go //learn");
            WaitFor(host, "Level: 1");
            for (int i = 0; i < levelsUp; i++)
                host.Run("tap >");
            host.Run("tap " + direction);
            host.Run("tap " + answers);
            host.Run("tap Start learning");
            WaitFor(host, Strings.NewLevelTitle);
            host.Run("tap OK");
            return host;
        }

        private static string CorrectAnswer(LearningViewModel vm) => UiThread.Invoke(() => vm.CurrentQuestionTypeIsMorseToText
            ? vm.Level.Items.First(item => item.MorseCode == vm.QuestionText).Meaning
            : vm.Level.Items.First(item => item.Meaning == vm.QuestionText).MorseCode);

        /// <summary>
        /// Runs the command on the UI thread, then settles the host before the next screen read.
        /// </summary>
        private static void NextQuestion(HostEngine host, LearningViewModel vm)
        {
            UiThread.Invoke(() => vm.NextQuestionCommand.Execute(null));
            host.Settle();
        }

        [Fact]
        public void Level1SessionEvaluatesRightAndWrongSkipsEmptyAndSavesItsResults()
        {
            var host = StartSession("Morse → text", "Type answers");
            // Sessions are counted before learning so the saved session can be told apart from
            // older ones.
            var repository = LearningSessionsRepository.GetInstanceAsync().AsTask().Result;
            int sessionsBefore = repository.GetAllSessionsWithItemsAsync().Result.Count;
            var vm = ViewModel(host);

            host.Run("type answerEntry " + CorrectAnswer(vm));
            WaitFor(host, Strings.AnswerIsCorrect);
            NextQuestion(host, vm);

            // Evaluating with an empty entry does not count as an answer: the state and question
            // number stay as they were.
            UiThread.Invoke(() => vm.EvaluateTextAnswerCommand.Execute(null));
            Assert.Equal(LearningViewModel.State.PresentingQuestion, vm.CurrentState);
            Assert.Equal(2, vm.CurrentQuestionNumber);

            string correct = CorrectAnswer(vm);
            // Gives E, or T when E is correct, so the answer is wrong and the correct one is shown
            // below the message.
            host.Run("type answerEntry " + (correct == "E" ? "T" : "E"));
            WaitFor(host, Strings.AnswerIsIncorrect + "\n" + correct);
            host.Run("tap Next question");
            host.Run("tap Stop learning");

            var results = WaitFor(host, "Results");
            // One correct and one incorrect answer give 50.0%.
            Assert.Contains("50.0%", results);
            Assert.Contains("Start learning again", results);

            List<LearningSessionResult> sessions = null;
            WeightsForCharactersDictionary weights = null;
            // Saving finishes later, so the repository is polled until a new session exists and
            // the weights include T.
            for (int i = 0; i < 50 && ((sessions?.Count ?? 0) <= sessionsBefore || weights?.ContainsKey("T") != true); i++, Thread.Sleep(100))
            {
                sessions = repository.GetAllSessionsWithItemsAsync().Result;
                weights = repository.GetWeightsFromLastLearning().Result;
            }
            Assert.Equal(sessionsBefore + 1, sessions.Count);
            // The newest session is first in the list.
            Assert.Equal((1, 1), (sessions[0].CorrectAnswersCount, sessions[0].IncorrectAnswersCount));
            Assert.Equal((1, 1), (sessions[0].Items.Sum(item => item.CorrectlyAnswered), sessions[0].Items.Sum(item => item.IncorrectlyAnswered)));
            Assert.True(weights.ContainsKey("E") && weights.ContainsKey("T"));
        }

        [Fact]
        public void NextLevelIsKeptAndCustomLevelNeedsTwoCharacters()
        {
            // One tap on ">" starts at level 2.
            var host = StartSession("Both directions", "Select the answer", levelsUp: 1);
            var vm = ViewModel(host);
            Assert.Equal(2, vm.Level.LevelNumber);

            host.Run("tap Go to next level");
            WaitFor(host, Strings.NewLevelTitle);
            host.Run("tap OK");
            WaitFor(host, "Level: 3");
            // The reached level is stored in the settings.
            Assert.Equal(3, new ApplicationSettings(new SettingsRepository()).LearningLevelNumber);
            host.Run("tap Stop learning");
            WaitFor(host, "Design custom level");

            host.Run("tap Design custom level");
            WaitFor(host, "(DesignCustomLevel)");
            // Letters is tapped twice before picking E, so that E ends up the only selected
            // character; OK with one character keeps the design page open with an error.
            host.Run("tap Letters");
            host.Run("tap Letters");
            host.Run("tap E");
            host.Run("tap OK");
            Assert.Contains(Strings.AtLeastTwoCharsMustBeSelected, WaitFor(host, "(DesignCustomLevel)"));
            var level = vm.Level;
            // Assigning a custom level made of one character leaves the view model's level
            // unchanged.
            UiThread.Invoke(() => vm.Level = vm.LearningLevelsService.CreateCustomLevel(new List<string> { "E" }));
            Assert.Same(level, vm.Level);

            // With T added, two characters are accepted and stored in the settings in the order E,
            // T.
            host.Run("tap T");
            host.Run("tap OK");
            WaitFor(host, "(LearnPage)");
            Assert.True(vm.IsCustomLevel);
            Assert.Equal(new[] { "E", "T" }, vm.Level.Items.Select(item => item.Meaning));
            Assert.Equal(new[] { "E", "T" }, new ApplicationSettings(new SettingsRepository()).LearningLevelCustomCharacters);
        }

        [Fact]
        public void MultipleChoiceAnswersHoldTheRightOne()
        {
            // Seven taps on ">" start at level 8.
            var host = StartSession("Both directions", "Select the answer", levelsUp: 7);
            var vm = ViewModel(host);
            for (int question = 1; question <= 4; question++)
            {
                Assert.Equal(question, vm.CurrentQuestionNumber);
                var answers = UiThread.Invoke(() => vm.PossibleAnswers.ToList());
                string correct = CorrectAnswer(vm);
                // Each question offers six different answers, one of which is correct.
                Assert.Equal(6, answers.Distinct().Count());
                Assert.Contains(correct, answers);
                host.Run("tap " + correct);
                WaitFor(host, Strings.AnswerIsCorrect);
                NextQuestion(host, vm);
            }
        }
    }
}
