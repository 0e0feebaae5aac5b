/*
 * Tests the learning history end to end: two short sessions are learned through the UI, then the
 * history page is checked for its session list, calendar and characters tabs, session and
 * character detail pages, deleting with confirmation, and exporting, clearing and importing the
 * history file. Screen flattens the screen into one line with "|" between trimmed rows so a regex
 * can span rows, and waits for a pattern. Rows reads each session row back as its number of
 * answers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.StandIn;
using AndroidHost;
using MorseCode.Resources;
using Xunit;

namespace MorseCode.Tests
{
    public class HistoryJobsTests
    {
        private static void Run(HostEngine host, params string[] commands)
        {
            foreach (var command in commands)
                host.Run(command);
        }

        /// <summary>
        /// Polls up to 50 times with 100 ms pauses until the pattern matches; the default ""
        /// matches at once and returns the current screen. If the pattern never appears,
        /// Assert.Matches fails the test.
        /// </summary>
        private static string Screen(HostEngine host, string until = "")
        {
            string screen = "";
            for (int i = 0; i < 50; i++, Thread.Sleep(100))
            {
                screen = string.Join("|", host.Run("screen").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
                if (Regex.IsMatch(screen, until))
                    break;
            }
            Assert.Matches(until, screen);
            return screen;
        }

        /// <summary>
        /// Answers "E" to every question after the given delay until at least two different codes
        /// (· and −) have been asked, so both E and T take part; stopping and starting again ends
        /// the session. Returns how many questions were answered, which depends on the random
        /// order.
        /// </summary>
        private static int Learn(HostEngine host, int answerAfterMilliseconds)
        {
            var asked = new List<string>();
            while (asked.Distinct().Count() < 2)
            {
                asked.Add(Regex.Match(Screen(host, "ExtendedLabel: [·−]"), "ExtendedLabel: ([·−])").Groups[1].Value);
                Run(host, $"wait {answerAfterMilliseconds}", "tap E", "tap Next question");
            }
            Run(host, "tap Stop learning", "tap Start learning again");
            return asked.Count;
        }

        /// <summary>
        /// Clears the history first so only this run's two sessions exist. The returned answer
        /// counts list the newer session first, the order in which the history rows are checked.
        /// </summary>
        private static (HostEngine host, int[] answers) StartWithTwoSessionsLearned()
        {
            var host = TestPhone.StartApp();
            host.Run("go //learn");
            Screen(host, "Level: 1");
            // A dialog's answer is queued before the tap that opens it; here "Yes" confirms
            // clearing.
            Run(host, "tap Learning history", "answer Yes", "tap Clear all");
            Screen(host, Strings.NoItemsToDisplay);
            Run(host, "back", "tap Morse → text", "tap Start learning");
            Screen(host, "#buttonOk: OK");
            host.Run("tap OK");
            int older = Learn(host, 100);
            host.Run("tap Start learning");
            int newer = Learn(host, 400);
            host.Run("tap Learning history");
            return (host, new[] { newer, older });
        }

        /// <summary>
        /// For each session row adds the two numbers shown around "/", so a row reading 3 / 1 gives
        /// 4.
        /// </summary>
        private static int[] Rows(string screen) =>
            Regex.Matches(screen, @"\[\d+\] Frame #sessionFrame \| Label: [^|]+ \| Label: (\d+) \| Label: / \| Label: (\d+)")
                .Select(m => int.Parse(m.Groups[1].Value) + int.Parse(m.Groups[2].Value)).ToArray();

        [Fact]
        public void HistoryOpensFromLearnAndItsTabsSwitchByTapAndSwipeToTheCalendarDays()
        {
            var (host, answers) = StartWithTwoSessionsLearned();
            // The header shows two sessions and the sum of all answers.
            Assert.Equal(answers, Rows(Screen(host, $@"== Learning history \(LearningHistoryPage\).*Label: Sessions\|Label: 2\|Label: Answered questions\|Label: {answers.Sum()}\|.*\[1\] Frame")));

            host.Run("swipe sessionsCollectionView right");
            // Swiping right opens the calendar with today's date, its answer total, and a bullet
            // under today's day button.
            var screen = Screen(host, $@"#calendarPane.*{Regex.Escape(DateTime.Today.ToShortDateString())}\|Label: Answers\|Label: {answers.Sum()}\|");
            Assert.Contains($"Button: {DateTime.Today.Day}|Label: •", screen);
            // Another day of the same month: the 2nd when today is the 1st, otherwise yesterday;
            // it has no answers.
            var otherDay = DateTime.Today.AddDays(DateTime.Today.Day == 1 ? 1 : -1);
            host.Run($"tap {otherDay.Day}");
            Screen(host, $@"{Regex.Escape(otherDay.ToShortDateString())}\|Label: Answers\|Label: 0\|");

            host.Run("tap Characters");
            // Both learned characters, E and T, are listed in either order.
            Screen(host, @"#charactersListPane.*Label: Learned characters\|Label: 2\|.*\[0\] Frame #characterFrame \| Label: [ET] .*\[1\] Frame #characterFrame \| Label: [ET] ");
            host.Run("swipe charactersCollectionView right");
            Screen(host, "#sessionsListPane");
        }

        [Fact]
        public void SessionOpensItsDetailAndIsDiscardedOnlyAfterConfirmation()
        {
            var (host, answers) = StartWithTwoSessionsLearned();
            Screen(host, @"\[1\] Frame");
            // Opens the newest session, whose correct plus incorrect answers must equal
            // answers[0].
            host.Run("pick sessionsCollectionView 0");
            var detail = Regex.Match(Screen(host, "Correct answers"), @"Correct answers\|Label: (\d+)\|Label: Incorrect answers\|Label: (\d+)");
            Assert.Equal(answers[0], int.Parse(detail.Groups[1].Value) + int.Parse(detail.Groups[2].Value));

            // "No" keeps the session and stays on its detail page; "Yes" deletes it and returns to
            // the history, which then holds only the older session.
            Run(host, "answer No", "tap Delete session");
            Screen(host, @"\(SessionDetailPage\)");
            Run(host, "answer Yes", "tap Delete session");
            Assert.Equal(new[] { answers[1] }, Rows(Screen(host, @"\(LearningHistoryPage\).*\[0\] Frame")));
        }

        [Fact]
        public void CharacterOpensItsDetailSortedByTheTappedColumn()
        {
            var (host, _) = StartWithTwoSessionsLearned();
            host.Run("tap Characters");
            Screen(host, @"\[1\] Frame #characterFrame");
            host.Run("pick charactersCollectionView 0");
            Screen(host, @"Learning history of [ET] \(CharacterDetailPage\).*Label: Average time");

            // Reads the values after the "Average time" header, parsed with the invariant culture
            // to match the "." decimal separator.
            double[] Times() => Regex.Matches(Screen(host).Split("Label: Average time|")[1], @"Label: ([\d.]+) s")
                .Select(m => double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            // The first tap sorts ascending and the second reverses the order.
            host.Run("tap Average time");
            var ascending = Times();
            Assert.Equal(2, ascending.Length);
            Assert.Equal(ascending.OrderBy(t => t), ascending);
            host.Run("tap Average time");
            Assert.Equal(ascending.Reverse(), Times());
        }

        [Fact]
        public void HistoryIsExportedClearedAndImportedBackSkippingDuplicatesAndRefusingOtherFiles()
        {
            var (host, answers) = StartWithTwoSessionsLearned();
            Screen(host, @"\[1\] Frame");
            var lines = new ConcurrentQueue<string>();
            // A ConcurrentQueue collects output lines that may be raised while the test thread
            // reads them.
            Phone.Output += lines.Enqueue;

            // "history.json" is queued as the file name the export asks for; the file is then
            // polled for up to 5 s.
            Run(host, "answer history.json", "tap Export learning history");
            var file = Path.Combine(Phone.Folder, "history.json");
            for (int i = 0; i < 50 && !File.Exists(file); i++)
                Thread.Sleep(100);
            Screen(host, @"\(LearningHistoryPage\)");
            // Counts the sessions written by occurrences of the quoted "SessionCompleted" key.
            Assert.Equal(2, Regex.Matches(File.ReadAllText(file), "\"SessionCompleted\"").Count);

            Run(host, "answer No", "tap Clear all");
            Assert.Equal(2, Rows(Screen(host)).Length);
            Run(host, "answer Yes", "tap Clear all");
            Screen(host, Strings.NoItemsToDisplay);

            Run(host, "answer history.json", "tap Import learning history");
            // The first import brings both sessions back, 2 of 2, with the same answer counts as
            // before.
            Screen(host, Regex.Escape(string.Format(Strings.ImportLearningHistoryImportedSessions, 2, 2)));
            host.Run("tap OK");
            Assert.Equal(answers, Rows(Screen(host, @"\[1\] Frame")));

            // Importing the same file again skips both sessions as duplicates.
            Run(host, "answer history.json", "tap Import learning history");
            Screen(host, Regex.Escape(string.Format(Strings.ImportLearningHistorySkippedSessions, 2)));
            host.Run("tap OK");

            // A file that is not a history brings a wrong-format toast and leaves the history
            // unchanged.
            File.WriteAllText(Path.Combine(Phone.Folder, "note.txt"), "Not a history.");
            Run(host, "answer note.txt", "tap Import learning history");
            for (int i = 0; i < 50 && !lines.Contains("[toast] " + Strings.ImportLearningHistoryWrongFileFormat); i++)
                Thread.Sleep(100);
            Assert.Contains("[toast] " + Strings.ImportLearningHistoryWrongFileFormat, lines);
            Assert.Equal(answers, Rows(Screen(host, @"\(LearningHistoryPage\)")));
        }
    }
}
