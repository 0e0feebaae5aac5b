/*
 * Drives the running app through text commands to check the Morse codes list and the Q codes list:
 * grouping into official and unofficial codes, search, playing and stopping, copying by long
 * press, mnemonics and Q-code help alerts, and swiping between the two lists. Each test resets the
 * device, sets English, opens a route and waits for the list to show. Tests that check side
 * effects subscribe to Phone.Output through Capture before acting and read the collected lines
 * afterwards. Dispose removes that handler so a finished test no longer writes into its list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.StandIn;
using AndroidHost;
using MorseCode.Services.Settings;
using Xamarin.Essentials;
using Xunit;

namespace MorseCode.Tests
{
    public class CodesListsJobsTests : IDisposable
    {
        /// <summary>
        /// Handler added to Phone.Output by Capture, kept in a field so Dispose can remove the same
        /// delegate instance.
        /// </summary>
        private Action<string> capture;

        /// <summary>
        /// When Capture was never called, capture is null and removing it leaves the event
        /// unchanged.
        /// </summary>
        public void Dispose() => Phone.Output -= capture;

        /// <summary>
        /// Returns a list that fills as the app writes output lines. A line starting with "[sound]
        /// " (8 characters, hence Substring(8)) names a file in the cache folder and is stored as
        /// "[sound] " plus that file's length in bytes, so tests compare the sizes of played sounds
        /// rather than file names.
        /// </summary>
        private List<string> Capture()
        {
            var lines = new List<string>();
            capture = line =>
            {
                // The lock keeps additions consistent if output is raised on more than one thread.
                lock (lines)
                    lines.Add(line.StartsWith("[sound] ") ? "[sound] " + new FileInfo(Path.Combine(FileSystem.CacheDirectory, line.Substring(8))).Length : line);
            };
            Phone.Output += capture;
            return lines;
        }

        /// <summary>
        /// The language setting is written before HostEngine.Start, so the app starts with the
        /// English labels the tests look for.
        /// </summary>
        private static HostEngine StartApp()
        {
            TestPhone.FreshDevice();
            new ApplicationSettings(new SettingsRepository()).LanguageCode = "en";
            return HostEngine.Start();
        }

        /// <summary>
        /// Navigates, then polls the screen up to 50 times with 100 ms waits (about 5 s) until it
        /// contains the loaded marker; the default "[0]" is the first list row. The screen is
        /// returned even if the marker never appeared, and the caller's asserts then fail.
        /// </summary>
        private static string Open(HostEngine host, string route, string loaded = "[0]")
        {
            host.Run("go " + route);
            for (int i = 0; i < 50 && !host.Run("screen").Contains(loaded); i++)
                host.Run("wait 100");
            return host.Run("screen");
        }

        [Fact]
        public void CodesOfInternationalAndOfAlphabetChosenInSettingsAreGroupedOfficialAndUnofficial()
        {
            var host = StartApp();
            var screen = Open(host, "//morseCodesList");
            Assert.Contains("[0] MultiplatformIconButton: baseline_volume_up_grey_24 | ExtendedLabel: ·− | Label: A\n", screen);
            // The unofficial group header must be followed by a numbered row whose character is
            // "!".
            Assert.Matches(@"\[group\] Label: Unofficial codes\s+\[\d+\] .*Label: !", screen);

            host.Run("go //settings");
            // Switching the alphabet leaves the old rows on screen for a moment, so Open waits for
            // "CH" instead of "[0]", which the old list already shows.
            host.Run("pick morseCodeVersionPicker 3");
            Assert.Contains("ExtendedLabel: −−−− | Label: CH | Label: chvátá k nám sám", Open(host, "//morseCodesList", "CH"));
        }

        [Fact]
        public void SearchFindsByCharacterCodeAndMorseKeyboard()
        {
            var host = StartApp();
            Open(host, "//morseCodesList");
            // A plain character finds É as row [1]; dots and dashes below are read as a Morse code
            // and match only the full stop.
            host.Run("type searchBar é");
            Assert.Contains("[1] MultiplatformIconButton: baseline_volume_up_grey_24 | ExtendedLabel: ··−·· | Label: É", host.Run("screen"));
            host.Run("type searchBar .-.-.-");
            Assert.DoesNotContain("[1]", host.Run("screen"));
            Assert.Contains("[0] MultiplatformIconButton: baseline_volume_up_grey_24 | ExtendedLabel: ·−·−·− | Label: .", host.Run("screen"));

            // Clears the search, then types with the Morse keyboard: dash, three dots and
            // backspace leave "-..", the code of D.
            host.Run("type searchBar ");
            foreach (var key in new[] { "AddDashButton", "AddDotButton", "AddDotButton", "AddDotButton", "BackspaceButton" })
                host.Run("tap " + key);
            Assert.Contains("ExtendedSearchBar #searchBar: -..\n", host.Run("screen"));
            Assert.Contains("[0] MultiplatformIconButton: baseline_volume_up_grey_24 | ExtendedLabel: −·· | Label: D", host.Run("screen"));

            // "ab" matches neither a character nor a code, so the empty-list message is shown.
            host.Run("type searchBar ab");
            Assert.Contains("No items to display.", host.Run("screen"));
        }

        [Fact]
        public void CodeIsPlayedAndStopped()
        {
            var host = StartApp();
            // Capture starts before any playing so every sound file is recorded in order.
            var lines = Capture();
            Open(host, "//morseCodesList");
            host.Run("tap CodesList[4].ExtendedLabel");
            host.Run("wait 500");
            Assert.True(new FileInfo(Path.Combine(Phone.Folder, "speaker.wav")).Length > 1000);
            host.Run("type searchBar sos");
            host.Run("tap CodesList[0].MultiplatformIconButton");
            // While SOS plays, its play icon is replaced by the stop icon, which is then tapped by
            // that name.
            Assert.Contains("baseline_stop_24 | ExtendedLabel: ···−−−···", host.Run("screen"));
            host.Run("tap CodesList[0].baseline_stop_24");
            Assert.Contains("baseline_volume_up_grey_24 | ExtendedLabel: ···−−−···", host.Run("screen"));

            // Two sounds so far: the first tapped code and SOS; the nine-symbol SOS file must be
            // more than five times larger.
            var sizes = lines.FindAll(l => l.StartsWith("[sound]")).ConvertAll(l => long.Parse(l.Substring(8)));
            Assert.Equal(2, sizes.Count);
            Assert.True(sizes[1] > 5 * sizes[0]);

            host.Run("go //settings");
            host.Run("pick morseCodeVersionPicker 8");
            // Plays the same character once with space separators and once with slash separators;
            // the third and fourth sounds must be the same size, so the separator style does not
            // change the audio.
            foreach (var separators in new[] { "SpacesSeparatorsRadio", "SlashesSeparatorsRadio" })
            {
                host.Run("go //settings");
                host.Run("tap " + separators);
                Open(host, "//morseCodesList", "ガ");
                host.Run("type searchBar ガ");
                host.Run("tap CodesList[1].MultiplatformIconButton");
                host.Run("wait 1500");
            }
            sizes = lines.FindAll(l => l.StartsWith("[sound]")).ConvertAll(l => long.Parse(l.Substring(8)));
            Assert.Equal(sizes[2], sizes[3]);
        }

        [Fact]
        public void LongPressCopiesTheCode()
        {
            var host = StartApp();
            var lines = Capture();
            Open(host, "//morseCodesList");
            host.Run("longpress CodesList[1].ExtendedLabel");
            // One long press hits the code label, the other the character label "C"; both copy the
            // Morse code of their row.
            host.Run("longpress CodesList[2].C");
            Assert.Contains("[clipboard] −···", lines);
            Assert.Contains("[clipboard] −·−·", lines);
        }

        [Fact]
        public void MnemonicsInfoIsOfferedOnlyForAlphabetsWithMnemonics()
        {
            var host = StartApp();
            var lines = Capture();
            // The international alphabet shows no toolbar item at all.
            Assert.DoesNotContain("[toolbar]", Open(host, "//morseCodesList"));

            host.Run("go //settings");
            host.Run("pick morseCodeVersionPicker 3");
            // The alphabet at picker index 3 has mnemonics, so the toolbar offers them and tapping
            // shows them in an alert.
            Assert.Contains("[toolbar] Mnemonics", Open(host, "//morseCodesList", "CH"));
            host.Run("tap Mnemonics");
            Assert.Contains(lines, l => l.StartsWith("[alert] Mnemonics: ") && l.Contains("long vowel for a dash"));
        }

        [Fact]
        public void SwipeGoesToQCodesAndBack()
        {
            var host = StartApp();
            Open(host, "//morseCodesList");
            // Swiping left on the Morse list opens the Q codes page, and swiping right returns.
            host.Run("swipe CodesList left");
            Assert.Contains("(QCodesListPage)", host.Run("screen"));
            host.Run("swipe CodesList right");
            Assert.Contains("(MorseCodesListPage)", host.Run("screen"));
        }

        [Fact]
        public void QCodesFollowTheAppLanguage()
        {
            var host = StartApp();
            Assert.Contains("| Label: QTH | Label: My location is ... | What is your location?", Open(host, "//qCodesList"));

            host.Run("go //settings");
            host.Run("pick languagePicker 1");
            // Waiting on "Der Name" makes sure the German list has loaded; the assertion below
            // checks this saved screen even though another language is picked afterwards.
            var german = Open(host, "//qCodesList", "Der Name");
            host.Run("go //settings");
            host.Run("pick languagePicker 2");
            Assert.Contains("| Label: QRA | Label: Der Name meiner Station ist ... | Wie ist der Name Ihrer Station?", german);
        }

        [Fact]
        public void QCodesSearchInCodeMeaningAndQuestion()
        {
            var host = StartApp();
            Open(host, "//qCodesList");
            // Search ignores case and matches the meaning text, so "LOCATION" finds QTH and
            // nothing else.
            host.Run("type searchBar LOCATION");
            Assert.Contains("[0] MultiplatformIconButton: baseline_volume_up_grey_24 | Label: QTH", host.Run("screen"));
            Assert.DoesNotContain("[1]", host.Run("screen"));
            host.Run("type searchBar qrs");
            Assert.Contains("Label: QRS", host.Run("screen"));
            host.Run("type searchBar zzz");
            Assert.Contains("No items to display.", host.Run("screen"));
        }

        [Fact]
        public void QCodeIsPlayedStoppedAndCopied()
        {
            var host = StartApp();
            var lines = Capture();
            Open(host, "//qCodesList");
            host.Run("type searchBar qth");
            // Tapping the code label starts playing it, shown by the stop icon in that row.
            host.Run("tap CodesList[0].QTH");
            Assert.Contains("baseline_stop_24 | Label: QTH", host.Run("screen"));
            host.Run("tap CodesList[0].baseline_stop_24");
            Assert.Contains("baseline_volume_up_grey_24 | Label: QTH", host.Run("screen"));
            // The long press copies the code text itself, and a sound file was written by the play
            // above.
            host.Run("longpress CodesList[0].QTH");
            Assert.Contains(lines, l => l.StartsWith("[sound] "));
            Assert.Contains("[clipboard] QTH", lines);
        }

        [Fact]
        public void WhatAreQCodesIsExplained()
        {
            var host = StartApp();
            var lines = Capture();
            Open(host, "//qCodesList");
            // The help item is tapped by its text and answers with an alert.
            host.Run("tap What are Q codes?");
            Assert.Contains(lines, l => l.StartsWith("[alert] What are Q codes?: Q codes are three-letter codes"));
        }
    }
}
