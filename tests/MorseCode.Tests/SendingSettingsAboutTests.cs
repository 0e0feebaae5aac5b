/*
 * Runs the app end to end on the simulated phone to check manual sending, the settings page and
 * the about pages. Each test starts from `TestPhone.StartApp`, then drives the app with text
 * commands through `HostEngine.Run`. It checks the screen dump, the lines the phone writes to
 * `Phone.Output`, or files in `Phone.Folder`. `Restart` starts a new engine without `FreshDevice`,
 * so it keeps the same folder; that is how the tests prove a setting was saved. An `answer`
 * command is queued before the tap that opens the prompt which uses it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.StandIn;
using Android.Views;
using AndroidHost;
using Xamarin.Forms;
using Xunit;

namespace MorseCode.Tests
{
    public class SendingSettingsAboutTests
    {
        /// <summary>
        /// Subscribes a list to every output line the phone raises. The lock is there because a
        /// command can run on another thread, as the pause test shows.
        /// </summary>
        private static List<string> Capture()
        {
            var lines = new List<string>();
            Phone.Output += line => { lock (lines) lines.Add(line); };
            return lines;
        }

        /// <summary>
        /// Unlike `TestPhone.StartApp`, this neither resets the device folder nor clears queued
        /// answers, so saved settings and files survive.
        /// </summary>
        private static HostEngine Restart() => HostEngine.Start();

        /// <summary>
        /// Measures how long a tone sounds in a canonical 16-bit WAV file. It reads the sample rate
        /// at byte 24 and scans the samples from byte 44, in windows of one hundredth of a second
        /// counted as one channel. A window counts as loud if any sample exceeds 30% of full scale.
        /// For example, at 44100 Hz a window is 882 bytes, and 50 loud windows give 0.5 seconds.
        /// </summary>
        private static double ToneSeconds(string wavFile)
        {
            var bytes = File.ReadAllBytes(wavFile);
            int window = BitConverter.ToInt32(bytes, 24) / 100 * 2, loudWindows = 0;
            // `Math.Min` trims the last window so `ToInt16` never reads past the end of the file.
            for (int start = 44; start < bytes.Length; start += window)
                if (Enumerable.Range(0, Math.Min(window, bytes.Length - start) / 2).Any(i => Math.Abs(BitConverter.ToInt16(bytes, start + 2 * i)) > 0.3 * short.MaxValue))
                    loudWindows++;
            return loudWindows / 100.0;
        }

        [Fact]
        public void HoldingTheSendButtonPlaysTheToneForAsLongAsHeld()
        {
            var host = TestPhone.StartApp();
            // The hold lasts 500 ms, so the test expects between 0.45 and 0.6 seconds of tone,
            // which leaves room for timing slack.
            host.Run("go //manualSending");
            host.Run("hold sendButton 500");
            // Leaving the page comes before the file is read.
            host.Run("go //settings");

            Assert.InRange(ToneSeconds(Path.Combine(Phone.Folder, "speaker.wav")), 0.45, 0.6);
        }

        [Fact]
        public void FlashlightAndVibrationsKeyAndTheChoiceIsKept()
        {
            var host = TestPhone.StartApp();
            var lines = Capture();
            host.Run("go //settings");
            // Turns the legacy flashlight mode on. The saved-settings test shows it is off by
            // default.
            host.Run("tap legacyFlashlightSwitch");
            host.Run("go //manualSending");
            host.Run("tap RadioOutputFlashlight");
            host.Run("hold sendButton 200");
            host.Run("tap RadioOutputVibrations");
            host.Run("hold sendButton 200");

            // `Distinct` keeps this assertion in order: the permission request, one torch on/off
            // pair, and one vibration start/cancel pair. Repeated lines are collapsed, so the
            // count of elements does not matter.
            Assert.Equal(new[] { "[permission] Flashlight", "[torch] on", "[torch] off", "[vibrate] 5000 ms", "[vibrate] cancel" }, lines.Distinct());
            host = Restart();
            host.Run("go //manualSending");
            // The chosen output radio button is still checked after a restart on the same device
            // folder.
            Assert.Contains("RadioOutputVibrations: [x]", host.Run("screen"));
        }

        [Fact]
        public void PausingTheAppTurnsTheOutputOff()
        {
            var host = TestPhone.StartApp();
            var lines = Capture();
            host.Run("go //manualSending");
            host.Run("tap RadioOutputFlashlight");
            // The hold runs on a pool thread, so the main thread can pause the activity while the
            // torch is on.
            var holding = Task.Run(() => host.Run("hold sendButton 600"));
            Thread.Sleep(300);
            // About 300 ms into a 600 ms hold, pausing must switch the torch off at once, long
            // before the hold ends.
            ActivityManager.Pause(host.Activity);
            Thread.Sleep(150);
            Assert.Equal(new[] { "[torch] on", "[torch] off" }, lines.Where(line => line.StartsWith("[torch]")));

            holding.Wait();
            // After the hold finishes and the app resumes, a new hold must turn the torch on and
            // off again, giving a second pair.
            ActivityManager.Resume(host.Activity);
            host.Run("hold sendButton 100");
            Assert.Equal(new[] { "[torch] on", "[torch] off", "[torch] on", "[torch] off" }, lines.Where(line => line.StartsWith("[torch]")));
        }

        [Fact]
        public void SettingsAreSavedAndReadBackAfterRestart()
        {
            var host = TestPhone.StartApp();
            host.Run("go //settings");
            // Each tap toggles the control from its default. The assertions after the restart give
            // the resulting states, for example `autodetectSwitch` off and `simpleFormatSwitch`
            // on.
            foreach (var control in new[] { "SpaceAndSlashSeparatorsRadio", "autodetectSwitch", "qCodesSwitch", "simpleFormatSwitch",
                "switchDotAndDashSwitch", "RadioTimerOnGoToNextQuestion", "vibrationsSwitch", "nextAfterIncorrectSwitch", "errorReportingSwitch" })
                host.Run("tap " + control);
            // Each answer is queued and then used by the prompt that the following tap opens.
            // `frequencyButton` and `noiseButton` are set twice, and the later value (600 and 50)
            // is the one expected after the restart.
            foreach (var (button, answer) in new[] { ("frequencyButton", "2000"), ("frequencyButton", "600"), ("volumeButton", "40"),
                ("noiseButton", "150"), ("noiseButton", "50"), ("timeLimitButton", "9") })
            {
                host.Run("answer " + answer);
                host.Run("tap " + button);
            }
            // Index 3 of the version picker is Czech, as the later check shows. The two letters c
            // and h then translate to one four-dash code, showing the version took effect before
            // saving.
            host.Run("pick morseCodeVersionPicker 3");
            host.Run("go //translateText");
            host.Run("type textToTranslate ch");
            Assert.Contains("labelTranslation: −−−−", host.Run("screen"));

            // Nothing is reset between these runs, so every value read here must come from
            // storage. `legacyFlashlightSwitch` was never tapped and stays at its default of off.
            host = Restart();
            host.Run("go //settings");
            var screen = host.Run("screen");
            foreach (var value in new[] { "morseCodeVersionPicker: Czech", "SpaceAndSlashSeparatorsRadio: Space between characters, / between words [x]",
                "autodetectSwitch: off", "qCodesSwitch: off", "simpleFormatSwitch: on", "switchDotAndDashSwitch: on", "frequencyButton: 600",
                "volumeButton: 40", "noiseButton: 50", "RadioTimerOnGoToNextQuestion: On, then go to the next question [x]", "timeLimitButton: 9",
                "vibrationsSwitch: on", "nextAfterIncorrectSwitch: on", "legacyFlashlightSwitch: off", "errorReportingSwitch: off" })
                Assert.Contains(value, screen);
        }

        [Fact]
        public void LanguageRebuildsTheShellAndArabicRunsRightToLeft()
        {
            var host = TestPhone.StartApp();
            host.Run("go //settings");
            // The shell is kept so the test can check that switching language builds a new `Shell`
            // instead of reusing it.
            var shell = Shell.Current;
            host.Run("pick languagePicker 1");
            Assert.NotSame(shell, Shell.Current);
            // Index 1 gives German text, which uses a decimal comma.
            Assert.Contains("15 WPM = 1,25 Buchstaben pro Sekunde", host.Run("screen"));

            // Index 17 is a right-to-left language. Both the Xamarin page and the Android decor
            // view must flip.
            host.Run("pick languagePicker 17");
            Assert.Equal(FlowDirection.RightToLeft, host.CurrentPage.FlowDirection);
            Assert.Equal(LayoutDirection.Rtl, host.Activity.Window.DecorView.LayoutDirection);

            // Index 2 switches back to English and left-to-right.
            host.Run("pick languagePicker 2");
            Assert.Equal(FlowDirection.LeftToRight, host.CurrentPage.FlowDirection);
            Assert.Contains("Label: Transmission speed\n", host.Run("screen"));
        }

        [Fact]
        public void StandardSpeedIsSetByWpmAndFarnsworthPrompts()
        {
            var host = TestPhone.StartApp();
            host.Run("go //settings");
            // The queued 40 is used by the first WPM prompt, and 20 then replaces it.
            host.Run("answer 40");
            host.Run("tap labelSpeedInWpmValue");
            host.Run("answer 20");
            host.Run("tap labelSpeedInWpmValue");
            host.Run("tap switchFarnsworthSpeed");
            host.Run("answer 25");
            host.Run("tap labelFarnsworthSpeedInWpmValue");
            // A Farnsworth speed of 25 above the character speed of 20 shows a warning. The
            // restart check shows both values are still saved.
            Assert.Contains("The Farnsworth speed should not be greater than the character speed.", host.Run("screen"));

            host = Restart();
            host.Run("go //settings");
            var screen = host.Run("screen");
            Assert.Contains("labelSpeedInWpmValue: 20", screen);
            Assert.Contains("labelFarnsworthSpeedInWpmValue: 25", screen);
        }

        [Fact]
        public void CustomSpeedIsSavedOnlyWhenValidAndStandardSpeedComesBack()
        {
            var host = TestPhone.StartApp();
            host.Run("go //settings");
            // The first argument of `type` appears to select an entry by the value it shows. The
            // summary later shows the defaults as 80 and 240 ms, and putting 10 in place of 80 is
            // refused, so the editor page stays open.
            host.Run("tap Customize speed");
            host.Run("type 80 10");
            host.Run("tap OK");
            Assert.Contains("(CustomSpeedEditorPage)", host.Run("screen"));
            // A dot of 80 ms and a dash of 300 ms are accepted and shown in the summary.
            host.Run("type 10 80");
            host.Run("type 240 300");
            host.Run("tap OK");
            Assert.Contains("Dot 80 ms, dash 300 ms", host.Run("screen"));

            // Going back to the standard speed must also persist: after a restart the WPM label
            // shows 15, not the custom timing.
            host.Run("tap Use standard speed");
            host = Restart();
            host.Run("go //settings");
            Assert.Contains("labelSpeedInWpmValue: 15", host.Run("screen"));
        }

        [Fact]
        public void ErrorReportingSwitchReachesTheCrashService()
        {
            var host = TestPhone.StartApp();
            var lines = Capture();
            host.Run("go //settings");
            // Tapping the switch turns reporting off, as the saved-settings test confirms.
            host.Run("tap errorReportingSwitch");
            host = Restart();
            host.Run("go //about/developerInfo");
            // The crash reporter must see the saved choice after a restart. With reporting off,
            // the test report is kept locally instead of being sent.
            host.Run("tap Test crash reporting");

            Assert.Contains("[crash report kept] Testovaci chyba (network requests not allowed)", lines);
        }

        [Fact]
        public void SettingsOpenPrivacyPolicyAndEmailAndResetOnlyWhenConfirmed()
        {
            var host = TestPhone.StartApp();
            var lines = Capture();
            host.Run("go //settings");
            host.Run("tap View privacy policy");
            Assert.Contains("(PrivacyPolicyPage)", host.Run("screen"));
            // `back` returns from the privacy policy page to the settings page.
            host.Run("back");
            host.Run("tap emailButton");
            host.Run("tap qCodesSwitch");
            // Cancel is queued for the reset confirmation, so `qCodesSwitch` stays off as it was
            // just toggled.
            host.Run("answer Cancel");
            host.Run("tap Reset settings");
            Assert.Contains("qCodesSwitch: off", host.Run("screen"));
            // With OK queued, the reset goes ahead and the switch returns to its default of on.
            host.Run("answer OK");
            host.Run("tap Reset settings");

            Assert.Contains("qCodesSwitch: on", host.Run("screen"));
            Assert.Contains("[open] mailto:support@morseapp.example?subject=Morse%20Code", lines);
        }

        [Fact]
        public void AboutOpensLinksEmailAndPrivacyPolicy()
        {
            var host = TestPhone.StartApp();
            var lines = Capture();
            host.Run("go //about");
            host.Run("tap Wikipedia");
            host.Run("tap author@morsecode.example");
            host.Run("tap Privacy policy");

            Assert.Contains("(PrivacyPolicyPage)", host.Run("screen"));
            // This is an exact match, so the privacy policy link must open in-app and add no
            // output line.
            Assert.Equal(new[] { "[open] https://en.wikipedia.org/wiki/Morse_code", "[open] mailto:author@morsecode.example?subject=Morse%20Code" }, lines);
        }

        [Fact]
        public void SixTapsOnTheAppNameOpenTheDeveloperPage()
        {
            var host = TestPhone.StartApp();
            var lines = Capture();
            host.Run("go //about");
            // Five taps must not be enough, and the About page stays. The sixth tap opens the
            // developer page.
            for (int i = 0; i < 5; i++)
                host.Run("tap Morse Code");
            Assert.Contains("(AboutPage)", host.Run("screen"));
            host.Run("tap Morse Code");

            host.Run("tap Test crash reporting");
            // The test crash is logged and shown on the developer page until the log is cleared.
            Assert.Contains("Label: Testovaci chyba", host.Run("screen"));
            host.Run("tap Show info");
            host.Run("tap Clear error log");
            Assert.DoesNotContain("Testovaci chyba", host.Run("screen"));
            // Puts one empty file in the cache folder so the delete message has a known count of
            // 1.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(Phone.Folder, "cache")).FullName, "1.wav"), "");
            // Queued for the confirmation prompt that `Clear cached files` raises.
            host.Run("answer OK");
            host.Run("tap Clear cached files");

            Assert.Contains(lines, line => line.StartsWith("[alert] Info: AppCenter enabled"));
            Assert.Contains("[alert] Delete cached files: 1 files have been successfully deleted.", lines);
            Assert.Empty(Directory.GetFiles(Path.Combine(Phone.Folder, "cache")));
        }

        [Fact]
        public void DeveloperSoundDelaysAreSavedOnlyWhenValid()
        {
            var host = TestPhone.StartApp();
            host.Run("go //about/developerInfo");
            host.Run("tap Sound tuning");
            host.Run("type 0 900");
            host.Run("tap OK");
            host.Run("type 900 100");
            host.Run("tap OK");
            host.Run("tap Sound tuning");

            Assert.Contains("Entry: 100", host.Run("screen"));
        }
    }
}
