/*
 * Runs the app's Android-side services against the simulated phone and checks what the phone
 * prints or writes. xUnit builds a new instance for each test, so each test starts the app,
 * subscribes to Phone.Output and records every printed line with the milliseconds since
 * construction; Dispose unsubscribes. Assertions filter the recorded lines by prefix and compare
 * their spacing. Work that must run on the UI thread goes through UiThread.Invoke or OnUiThread,
 * which block the test thread until it ends. File tests queue the chooser answers before the call
 * that needs them and read results back from Phone.Folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Android.StandIn;
using MorseCode.Services;
using MorseCode.Services.Players;
using MorseCode.Services.Players.SendingSpeed;
using Xamarin.Forms;
using Xunit;

namespace MorseCode.Tests
{
    public class AndroidHeadTests : IDisposable
    {
        /// <summary>
        /// Locked on the list itself, because Record runs on whatever thread prints while the test
        /// thread reads through Lines.
        /// </summary>
        private readonly List<(long Ms, string Line)> lines = new List<(long, string)>();
        private readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// With these values ".-" should give 60 ms on, 60 ms off and 180 ms on; the timing ranges
        /// in the tests below are built around these numbers.
        /// </summary>
        private static readonly CustomMorseSpeed Speed = new CustomMorseSpeed
        {
            DotDurationInMiliseconds = 60,
            DashDurationInMiliseconds = 180,
            SymbolSeparatorMiliSeconds = 60,
            LettersSeparatorMiliSeconds = 180,
            WordsSeparatorMiliSeconds = 420,
        };

        public AndroidHeadTests()
        {
            TestPhone.StartApp();
            Phone.Output += Record;
        }

        public void Dispose() => Phone.Output -= Record;

        private void Record(string line)
        {
            lock (lines)
                lines.Add((clock.ElapsedMilliseconds, line));
        }

        private List<(long Ms, string Line)> Lines(string prefix)
        {
            // Returns a copy, so the caller can enumerate it outside the lock while more lines
            // arrive.
            lock (lines)
                return lines.Where(line => line.Line.StartsWith(prefix)).ToList();
        }

        private static T OnUiThread<T>(Func<System.Threading.Tasks.Task<T>> work)
        {
            T result = default;
            // Blocks the test thread until the async work on the UI thread ends; GetResult
            // rethrows its exception unwrapped, and the result comes out through the captured
            // local.
            UiThread.InvokeAsync(async () => result = await work()).GetAwaiter().GetResult();
            return result;
        }

        [Fact]
        public void ToastIsShown()
        {
            UiThread.Invoke(() => DependencyService.Get<IToast>().Show("Copied"));

            Assert.Equal(new[] { "[toast] Copied" }, Lines("[toast]").Select(line => line.Line));
        }

        [Fact]
        public void FlashlightBlinksDotThenDash()
        {
            var result = OnUiThread(() => MorsePlayer.CreateWithFlashlightOutput(Speed, false).PlayAsync(".-"));

            var torch = Lines("[torch]");
            Assert.Equal(PlayingResult.Completed, result);
            Assert.Equal(new[] { "[torch] on", "[torch] off", "[torch] on", "[torch] off" }, torch.Select(line => line.Line));
            // The dot should keep the torch on for about 60 ms, and the gap before the dash should
            // be about 60 ms; 50 to 120 leaves room for scheduling delay.
            Assert.InRange(torch[1].Ms - torch[0].Ms, 50, 120);
            Assert.InRange(torch[2].Ms - torch[1].Ms, 50, 120);
            Assert.InRange(torch[3].Ms - torch[2].Ms, 170, 260);
        }

        [Fact]
        public void SpeakerPlaysDotSilenceDash()
        {
            var result = OnUiThread(() => MorsePlayer.CreateWithSpeakerOutput(Speed).PlayAsync(".-"));

            var bytes = File.ReadAllBytes(Path.Combine(Phone.Folder, "speaker.wav"));
            // Byte 24 of a canonical WAV header holds the sample rate; the samples are read from
            // byte 44 on as 16-bit values.
            int rate = BitConverter.ToInt32(bytes, 24);
            var tones = new List<(int Start, int End)>();
            for (int i = 44; i + 1 < bytes.Length; i += 2)
            {
                if (BitConverter.ToInt16(bytes, i) == 0)
                    continue;
                int sample = (i - 44) / 2;
                // Nonzero samples less than rate/200 samples (5 ms) after the last tone extend it,
                // so zero samples inside a tone do not split it; at 44100 Hz that is 220 samples.
                if (tones.Count > 0 && sample - tones[^1].End < rate / 200)
                    tones[^1] = (tones[^1].Start, sample);
                else
                    tones.Add((sample, sample));
            }
            // Sample index to milliseconds, e.g. sample 2646 at 44100 Hz gives 60 ms.
            var ms = tones.Select(tone => (tone.Start * 1000 / rate, tone.End * 1000 / rate)).ToList();

            Assert.Equal(PlayingResult.Completed, result);
            Assert.Equal(2, ms.Count);
            Assert.InRange(ms[0].Item2 - ms[0].Item1, 55, 65);
            Assert.InRange(ms[1].Item1 - ms[0].Item2, 55, 65);
            Assert.InRange(ms[1].Item2 - ms[1].Item1, 175, 185);
        }

        [Fact]
        public void SavedTextLoadsBackThroughTheDocumentPicker()
        {
            // The answer is queued before the call so it is waiting when the save asks; the
            // assertion below expects the text in message.txt in the device folder.
            Phone.Answers.Enqueue("message.txt");
            OnUiThread(async () =>
            {
                await DependencyService.Get<ITextFileSaver>().SaveAsync("SOS ...---...", CancellationToken.None);
                return true;
            });
            // A fresh answer is queued for the loader's pick, since the save comes first.
            Phone.Answers.Enqueue("message.txt");
            var loaded = OnUiThread(() => DependencyService.Get<ITextFileLoader>().ChooseFileAndLoadAsync(BinaryFileType.Txt, CancellationToken.None));

            Assert.Equal("SOS ...---...", File.ReadAllText(Path.Combine(Phone.Folder, "message.txt")));
            Assert.True(loaded.IsSuccess);
            Assert.Equal("SOS ...---...", loaded.FileContent);
        }

        [Fact]
        public void LoaderRefusesFileOfWrongType()
        {
            // A .wav file written straight into the device folder, so the loader is offered a file
            // that does not match the Txt type it was asked for.
            File.WriteAllText(Path.Combine(Phone.Folder, "message.wav"), "RIFF");

            Phone.Answers.Enqueue("message.wav");
            var loaded = OnUiThread(() => DependencyService.Get<ITextFileLoader>().ChooseFileAndLoadAsync(BinaryFileType.Txt, CancellationToken.None));

            Assert.Equal(FileLoaderResult.ResultType.CanceledWrongFileTypeSelected, loaded.Result);
        }
    }
}
