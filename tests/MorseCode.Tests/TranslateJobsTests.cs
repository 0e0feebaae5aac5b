/*
 * Drives the translation page end to end through `HostEngine.Run`. It covers typing, the on-screen
 * Morse keyboard, direction switching and clipboard actions, and playing by sound, flashlight and
 * vibration. It also covers playback controls, random text, the simple ciphers, and audio and text
 * files. Results are read from the screen dump through `Line`, from output lines collected by
 * `Capture`, or from WAV files scanned by `ToneBursts`. Some commands run the view model directly
 * on the UI thread, where no tap exists for them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.StandIn;
using AndroidHost;
using MorseCode.ViewModels;
using Xunit;

namespace MorseCode.Tests
{
    public class TranslateJobsTests
    {
        private static List<string> Capture()
        {
            var lines = new List<string>();
            Phone.Output += line => { lock (lines) lines.Add(line); };
            return lines;
        }

        /// <summary>
        /// The current page's binding context is the translation view model, as long as the
        /// translation page is shown.
        /// </summary>
        private static TranslationViewModel ViewModel(HostEngine host) => (TranslationViewModel)host.CurrentPage.BindingContext;

        /// <summary>
        /// Finds the first screen line tagged `#name:` and returns the text after its first ": ".
        /// This keeps colons inside the value intact.
        /// </summary>
        private static string Line(HostEngine host, string name) =>
            host.Run("screen").Split('\n').First(l => l.Contains("#" + name + ":")).Split(new[] { ": " }, 2, StringSplitOptions.None)[1].Trim();

        private static string Translation(HostEngine host) => Line(host, "labelTranslation");

        /// <summary>
        /// Counts separate tones in a canonical 16-bit WAV file. The sample rate is read at byte
        /// 24, and windows of 1/200 s of samples are scanned from byte 44. A burst is counted each
        /// time a window with a sample above 1000 follows a quiet one. The three dots, three dashes
        /// and three dots of SOS give 9.
        /// </summary>
        private static int ToneBursts(string wavFile)
        {
            var bytes = File.ReadAllBytes(wavFile);
            int window = BitConverter.ToInt32(bytes, 24) / 200, bursts = 0;
            bool loud = false;
            for (int start = 44; start < bytes.Length; start += window * 2)
            {
                bool now = false;
                // The bound of `bytes.Length - 1` keeps `ToInt16` from reading a lone final byte.
                for (int i = start; i < Math.Min(bytes.Length - 1, start + window * 2); i += 2)
                    now |= Math.Abs(BitConverter.ToInt16(bytes, i)) > 1000;
                bursts += now && !loud ? 1 : 0;
                loud = now;
            }
            return bursts;
        }

        [Fact]
        public void TextAndMorseTranslateBothWaysWithKeyboardInInternationalAndRussian()
        {
            var host = TestPhone.StartApp();
            host.Run("type textToTranslate SOS hello");
            // Output uses middle dots and minus signs. SOS comes out as one nine-element code
            // without separators, while in "hello" letters are split by / and words by //.
            Assert.Equal("···−−−···//····/·/·−··/·−··/−−−", Translation(host));

            // Dots and dashes make the page switch to Morse to text by itself. The first letter of
            // the result is capitalised.
            host.Run("type textToTranslate .--/---/.-./-../...--");
            Assert.Contains("Label: Morse → text", host.Run("screen"));
            Assert.Equal("Word3", Translation(host));

            // A code with no matching character translates to a question mark.
            host.Run("type textToTranslate .-/.-..--.");
            Assert.Equal("A?", Translation(host));

            // Typing nothing clears the field before the keyboard buttons are used.
            host.Run("type textToTranslate ");
            foreach (var key in "AddDotButton AddDotButton AddDotButton AddSlashButton AddDashButton AddDashButton BackspaceButton".Split(' '))
                host.Run("tap " + key);
            // Three dots, a slash and two dashes, with backspace removing the last dash.
            Assert.Equal(".../-", Line(host, "textToTranslate"));
            Assert.Equal("St", Translation(host));

            host.Run("go //settings");
            // Index 11 of the version picker is Russian, which lets Cyrillic translate both ways.
            host.Run("pick morseCodeVersionPicker 11");
            Assert.Contains("morseCodeVersionPicker: Russian", host.Run("screen"));
            host.Run("go //translateText");
            host.Run("type textToTranslate Привет мир");
            Assert.Equal("·−−·/·−·/··/·−−/·/−//−−/··/·−·", Translation(host));
            host.Run("type textToTranslate .--./.-./../.--/./-");
            Assert.Equal("Привет", Translation(host));
        }

        [Fact]
        public void WrongSeparatorWarnsOnceAndSwitchingAndSwappingFlipTheDirection()
        {
            var host = TestPhone.StartApp();
            var lines = Capture();
            // Spaces between codes do not match the slash setting. The warning toast must appear
            // once, even though a second such input follows.
            host.Run("type textToTranslate ... --- ...");
            host.Run("type textToTranslate ... --- ... ...");
            Assert.Equal(new[] { "[toast] The text separates characters with spaces, but the settings expect slashes. You can change the separators in the settings." }, lines);

            host.Run("type textToTranslate SOS");
            host.Run("tap switchTranslationDirectionButton");
            Assert.Contains("Label: Morse → text", host.Run("screen"));
            host.Run("tap switchTranslationDirectionButton");

            // Swap has no tap here, so its command runs on the UI thread. The Morse from the SOS
            // translation becomes the text, in plain dots and dashes, and translates back to SOS.
            UiThread.Invoke(() => ViewModel(host).SwapTextAndTranslationCommand.Execute(null));
            Assert.Equal("...---...", Line(host, "textToTranslate"));
            Assert.Equal("SOS", Translation(host));
        }

        [Fact]
        public void PasteCopyShareAndDeleteWithConfirmation()
        {
            var host = TestPhone.StartApp();
            // Empties the clipboard so the first paste reports that it is empty.
            Xamarin.Essentials.Clipboard.SetTextAsync(null);
            var lines = Capture();
            host.Run("tap buttonClipboard");
            host.Run("type textToTranslate SOS");
            host.Run("tap buttonCopy");
            host.Run("tap buttonShare");
            // "No" is queued for the delete confirmation, so the text stays. "Yes" then clears it.
            host.Run("answer No");
            host.Run("tap buttonDelete");
            Assert.Equal("SOS", Line(host, "textToTranslate"));
            host.Run("answer Yes");
            host.Run("tap buttonDelete");
            Assert.Equal("", Line(host, "textToTranslate"));
            // The clipboard still holds the copied Morse, so pasting it translates back to SOS.
            host.Run("tap buttonClipboard");

            Assert.Equal("SOS", Translation(host));
            // Alert lines are filtered out. Copy and share both carry the translation, not the
            // typed text.
            Assert.Equal(new[] { "[toast] The clipboard is empty.", "[clipboard] ···−−−···", "[share] ···−−−···" }, lines.Where(l => !l.StartsWith("[alert]")));
        }

        [Fact]
        public void SpeakerFlashlightAndVibrationPlayTheCode()
        {
            var host = TestPhone.StartApp();
            var lines = Capture();
            host.Run("type textToTranslate SOS");
            host.Run("tap playBySoundButton");
            host.Run("wait 2000");
            // SOS has nine elements, so the recording must hold nine separate tones.
            Assert.Equal(9, ToneBursts(Path.Combine(Phone.Folder, "speaker.wav")));

            host.Run("type textToTranslate ET");
            host.Run("tap playByFlashlightButton");
            host.Run("wait 1000");
            host.Run("tap playByVibrationButton");
            host.Run("wait 1000");
            // ET has two elements, so the torch gives two on/off pairs after one permission
            // request. Vibration logs a start and cancel for each element and then one more
            // cancel.
            Assert.Equal(new[] { "[permission] Flashlight", "[torch] on", "[torch] off", "[torch] on", "[torch] off", "[vibrate] 5000 ms", "[vibrate] cancel", "[vibrate] 5000 ms", "[vibrate] cancel", "[vibrate] cancel" }, lines);
        }

        [Fact]
        public void RefusedFlashlightPermissionIsTold()
        {
            var host = TestPhone.StartApp();
            var lines = Capture();
            host.Run("type textToTranslate E");
            // The denial is queued for the permission prompt that playback raises.
            host.Run("answer Deny");
            host.Run("tap playByFlashlightButton");
            host.Run("wait 500");
            Assert.Equal(new[] { "[permission] Flashlight", "[toast] An error occurred while playing: Permission to use the camera is required to turn the flashlight on and off." }, lines);
        }

        [Fact]
        public void PauseResumeStopNextPreviousAndAutoRepeat()
        {
            var host = TestPhone.StartApp();
            var lines = Capture();
            var viewModel = ViewModel(host);
            // The translation of 0TE is five dashes, slash, one dash, slash, one dot. Playback
            // position counts characters of that string.
            host.Run("type textToTranslate 0TE");
            host.Run("tap playByFlashlightButton");
            host.Run("tap buttonPause");
            Assert.Contains("buttonPlay: PlayIcon", host.Run("screen"));
            Assert.Equal(0, viewModel.PlayingPosition);
            host.Run("tap buttonNext");
            host.Run("tap buttonNext");
            host.Run("tap buttonPrevious");
            // Next moves from 0 to 6 (T) and then to 8 (E), and Previous goes back to 6. Playing
            // on gives T and E, which are two torch pairs.
            Assert.Equal(6, viewModel.PlayingPosition);
            int before = lines.Count;
            host.Run("tap buttonPlay");
            host.Run("wait 1000");
            Assert.Equal(new[] { "[torch] on", "[torch] off", "[torch] on", "[torch] off" }, lines.Skip(before));
            Assert.False(viewModel.IsPlaying);

            host.Run("type textToTranslate E");
            host.Run("tap buttonAutoRepeat");
            host.Run("tap playByFlashlightButton");
            host.Run("wait 1000");
            host.Run("tap buttonStop");
            // With auto repeat on for a second, E must repeat at least twice beyond the first run.
            // `buttonStop` must end playback.
            Assert.InRange(lines.Count - before - 4, 4, 30);
            Assert.False(viewModel.IsPlaying);
        }

        [Fact]
        public void OptionsMenuMakesRandomTextAndHidesAndShows()
        {
            var host = TestPhone.StartApp();
            host.Run("go //settings");
            // Autodetect is turned off so the direction is set only by the switch button.
            host.Run("tap autodetectSwitch");
            host.Run("go //translateText");
            host.Run("tap switchTranslationDirectionButton");
            host.Run("tap More");
            host.Run("answer Common English words");
            host.Run("tap Generate random text");
            var words = Line(host, "textToTranslate").Split(' ');
            Assert.Equal(10, words.Length);
            // Ten generated words must give ten Morse words split by //.
            Assert.Equal(words.Length, Translation(host).Split("//").Length);

            host.Run("tap More");
            host.Run("answer Random characters");
            host.Run("tap Generate random text");
            Assert.NotEqual(string.Join(" ", words), Line(host, "textToTranslate"));
            // Random characters must translate to dots, dashes and slashes only.
            Assert.Matches("^[·−/]+$", Translation(host));

            host.Run("tap More");
            host.Run("tap Hide original text");
            host.Run("tap More");
            host.Run("tap Hide translation");
            var screen = host.Run("screen");
            // Hidden controls are left out of the screen dump entirely.
            Assert.DoesNotContain("#textToTranslate", screen);
            Assert.DoesNotContain("#labelTranslation", screen);
            host.Run("tap showOriginalText");
            host.Run("tap showTranslationButton");
            screen = host.Run("screen");
            Assert.Contains("#textToTranslate", screen);
            Assert.Contains("#labelTranslation", screen);
        }

        [Fact]
        public void SimpleCiphersSwapReverseEncryptAndDecrypt()
        {
            var host = TestPhone.StartApp();
            host.Run("type textToTranslate ABC");
            host.Run("tap More");
            host.Run("answer Swap dots and dashes");
            host.Run("tap Simple ciphers");
            // Swapping turns the Morse for ABC, ·−/−···/−·−·, into −·/·−−−/·−·−.
            Assert.Equal("−·/·−−−/·−·−", Translation(host));
            host.Run("tap More");
            host.Run("answer Reverse Morse codes");
            host.Run("tap Simple ciphers");
            // Reversing acts on the already swapped translation, so the two ciphers stack: ·−−−
            // becomes −−−·.
            Assert.Equal("·−/−−−·/−·−·", Translation(host));

            host.Run("type textToTranslate HELLO WORLD");
            host.Run("tap More");
            host.Run("answer Encrypt text");
            host.Run("tap Simple ciphers");
            host.Run("type PasswordEntry KEY");
            host.Run("tap OK");
            var encrypted = Line(host, "textToTranslate");
            Assert.NotEqual("HELLO WORLD", encrypted);

            // Only the password used for encryption restores the text. A wrong password must give
            // something else.
            foreach (var (password, expected) in new[] { ("WRONG", false), ("KEY", true) })
            {
                host.Run("type textToTranslate " + encrypted);
                host.Run("tap More");
                host.Run("answer Decrypt text");
                host.Run("tap Simple ciphers");
                host.Run("type PasswordEntry " + password);
                host.Run("tap OK");
                Assert.Equal(expected, Line(host, "textToTranslate") == "HELLO WORLD");
            }
        }

        [Fact]
        public void MessageIsSavedAsAudioFile()
        {
            var host = TestPhone.StartApp();
            host.Run("type textToTranslate SOS");
            host.Run("tap More");
            host.Run("tap Generate audio file");
            var dialog = host.Run("screen");
            Assert.Contains("(GenerateAudioFile)", dialog);
            // SOS at default settings is shown to last two seconds before the file is named.
            Assert.Contains("Label: 00:00:02", dialog);
            // The file name is queued for the prompt that the OK tap raises.
            host.Run("answer sos.wav");
            host.Run("tap OK");

            Assert.Contains("(TranslationPage)", host.Run("screen"));
            Assert.Equal(9, ToneBursts(Path.Combine(Phone.Folder, "sos.wav")));
        }

        [Fact]
        public void TextFileIsLoadedAndTranslationSaved()
        {
            var host = TestPhone.StartApp();
            File.WriteAllText(Path.Combine(Phone.Folder, "in.txt"), "SOS");
            var viewModel = ViewModel(host);
            // The file name is queued for the file picker, which the load command opens.
            host.Run("answer in.txt");
            UiThread.Invoke(() => viewModel.LoadTextFromFileCommand.Execute(null));
            host.Run("wait 200");
            host.Run("answer out.txt");
            UiThread.Invoke(() => viewModel.SaveTextToFileCommand.Execute(null));
            host.Run("wait 200");

            Assert.Equal("SOS", Line(host, "textToTranslate"));
            // The saved file holds the translation in plain dots and dashes, not the middle dots
            // and minus signs the label shows.
            Assert.Equal("...---...", File.ReadAllText(Path.Combine(Phone.Folder, "out.txt")));
        }

        [Fact]
        public void TextSharedFromAnotherAppIsTranslated()
        {
            // Text shared at startup is put into the input field. Only its first letter is
            // capitalised in the result.
            var host = TestPhone.StartApp(".../---/...");
            host.Run("wait 300");

            Assert.Equal(".../---/...", Line(host, "textToTranslate"));
            Assert.Equal("Sos", Translation(host));
        }
    }
}
