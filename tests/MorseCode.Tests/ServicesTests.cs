/*
 * Checks the app's services directly, without driving screens. It covers startup language choice
 * and flow direction, the letter cipher and the Morse text transforms. It also covers the activity
 * stopwatch, the confirmation dialog and file load results. Tests that need platform services call
 * `TestPhone.StartApp` first. `FreshSettings` then builds settings over a new repository on that
 * fresh device folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Android.StandIn;
using MorseCode.Models;
using MorseCode.Services;
using MorseCode.Services.Learning;
using MorseCode.Services.Settings;
using MorseCode.Services.SimpleCiphers;
using Xamarin.Forms;
using Xunit;

namespace MorseCode.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// The app is started first so the repository runs on a freshly reset device.
        /// </summary>
        private static IApplicationSettings FreshSettings()
        {
            TestPhone.StartApp();
            return new ApplicationSettings(new SettingsRepository());
        }

        /// <summary>
        /// A saved code wins. Otherwise the system culture's language is used if it is supported
        /// (French is, Japanese is not), and English is the fallback. The choice is written back to
        /// settings and becomes the current culture.
        /// </summary>
        [Theory]
        [InlineData("de", "fr-FR", "de")]
        [InlineData(null, "fr-FR", "fr")]
        [InlineData(null, "ja-JP", "en")]
        public void LanguageOnStartIsSavedOneElseSupportedSystemOneElseEnglish(string saved, string system, string expected)
        {
            var settings = FreshSettings();
            settings.LanguageCode = saved;

            new LanguageSelectorService().SelectLanguageOnStartAndSaveItToSettings(settings, new CultureInfo(system));

            Assert.Equal(expected, settings.LanguageCode);
            Assert.Equal(expected, LanguageSelectorService.GetCurrentCulture().Name);
        }

        [Fact]
        public void ArabicFlowsRightToLeft()
        {
            TestPhone.StartApp();
            var selector = new LanguageSelectorService();

            selector.SwitchLanguage(new LanguageVersion { Code = "ar", RightToLeft = true });
            Assert.Equal(FlowDirection.RightToLeft, LanguageSelectorService.FlowDirectionForCurrentLanguage);

            selector.SwitchLanguage(new LanguageVersion { Code = "en" });
            Assert.Equal(FlowDirection.LeftToRight, LanguageSelectorService.FlowDirectionForCurrentLanguage);
        }

        /// <summary>
        /// Builds a cipher over the 26 Latin capitals. The Morse codes are all the same dot,
        /// because only the `Meaning` letters matter here.
        /// </summary>
        private static VigenereCipher LatinCipher()
        {
            var codes = new List<MorseCodeItem>();
            for (char c = 'A'; c <= 'Z'; c++)
            {
                codes.Add(new MorseCodeItem { Meaning = c.ToString(), MorseCode = "." });
            }
            return new VigenereCipher(codes);
        }

        [Fact]
        public void VigenereEncryptsAndDecryptsWithThePasswordOnly()
        {
            var cipher = LatinCipher();

            var encrypted = cipher.Encrypt("Attack at dawn!", "lemon");

            // Case and punctuation are kept, and the key advances only on letters. For example,
            // A+l gives L and t+e gives x, and after the space a+e gives e, so the space used no
            // key letter.
            Assert.Equal("Lxfopv ef rnhr!", encrypted);
            Assert.Equal("Attack at dawn!", cipher.Decrypt(encrypted, "lemon"));
            // A different password with the same letters in another order must not restore the
            // text.
            Assert.NotEqual("Attack at dawn!", cipher.Decrypt(encrypted, "melon"));
        }

        [Fact]
        public void MorseTextCanBeSwappedAndReversed()
        {
            // The switcher swaps each dot and dash and leaves the / and // separators alone. The
            // reverser reverses each code within its separators, so -.. becomes ..- .
            Assert.Equal("-../..-//.", DotsAndDashesSwitcher.Apply(".--/--.//-"));
            Assert.Equal("..-/-.//.", CodesReverser.Apply("-../.-//."));
        }

        [Fact]
        public void StopwatchCountsOnlyRunningTime()
        {
            var stopwatch = new ActivityStopwatch();
            Assert.Null(stopwatch.Time);

            stopwatch.Start();
            Thread.Sleep(50);
            stopwatch.PauseStopwatch();
            var paused = stopwatch.Time.Value;
            Thread.Sleep(100);
            Assert.Equal(paused, stopwatch.Time.Value);
            stopwatch.ResumeStopwatch();
            Thread.Sleep(50);

            // The stopwatch runs for about 50 + 50 ms, and the 100 ms pause in between is
            // excluded. The range allows for scheduling delay.
            Assert.InRange(stopwatch.Time.Value.TotalMilliseconds, 95, 145);
            stopwatch.Clear();
            Assert.Null(stopwatch.Time);
        }

        [Fact]
        public void ConfirmationIsTheAnswerToTheAlertOfTheCurrentPage()
        {
            TestPhone.StartApp();
            var dialog = new DefaultConfirmationDialog();

            // Only one answer is queued. The second dialog finds the queue empty and returns
            // false, as a refusal.
            Phone.Answers.Enqueue("Yes");
            Assert.True(UiThread.Invoke(() => dialog.DisplayDialogAsync("Title", "Text")).GetAwaiter().GetResult());
            // The dialog is shown through `UiThread.Invoke`, and the test blocks on the task it
            // returns.
            Assert.False(UiThread.Invoke(() => dialog.DisplayDialogAsync("Title", "Text")).GetAwaiter().GetResult());
        }

        [Fact]
        public void WrongFileTypeCountsAsCanceledLoad()
        {
            var wrongType = new FileLoaderResult(FileLoaderResult.ResultType.CanceledWrongFileTypeSelected);
            var loaded = FileLoaderResult.Ok("text");

            // Picking a file of the wrong type counts as a cancel, not a failure or a success.
            Assert.True(wrongType.IsCanceled);
            Assert.False(wrongType.IsSuccess);
            Assert.True(loaded.IsSuccess);
            Assert.Equal("text", loaded.FileContent);
        }
    }
}
