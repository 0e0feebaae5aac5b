/*
 * Unit tests of core pieces without the UI: parsing Morse text into symbols, writing a tone as a
 * WAV file, timing values of the sending speed, and storing settings in the device preferences.
 */
using System;
using System.IO;
using System.Linq;
using Android.StandIn;
using MorseCode.Models.Sounds;
using MorseCode.Services;
using MorseCode.Services.Players.SendingSpeed;
using MorseCode.Services.Settings;
using Xunit;

namespace MorseCode.Tests
{
    public class CoreTests
    {
        [Fact]
        public void MorseParserReadsLettersAndWords()
        {
            // A single "/" separates letters and "//" separates words.
            var parser = new MorseParser(".../---//.-");

            // End symbols are filtered out before the comparison, so only letters and separators
            // are checked.
            var symbols = parser.ParseToEnd();

            Assert.Equal(new[]
            {
                MorseSymbol.Dot, MorseSymbol.Dot, MorseSymbol.Dot, MorseSymbol.LetterSeparator,
                MorseSymbol.Dash, MorseSymbol.Dash, MorseSymbol.Dash, MorseSymbol.WordSeparator,
                MorseSymbol.Dot, MorseSymbol.Dash
            }, symbols.Where(s => s != MorseSymbol.End));
        }

        [Fact]
        public void WavFileHasHeaderAndSamplesOfTheTone()
        {
            // The asserts below read this tone as 0.5 s long at 8000 samples per second.
            var wav = new WavSoundFile(new Tone(0.5, 880, 100, 8000));
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");

            wav.SaveAsFile(path, default);
            var bytes = File.ReadAllBytes(path);

            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(bytes, 0, 4));
            // A 44-byte header plus 0.5 s × 8000 = 4000 samples of 2 bytes each gives 8044 bytes,
            // which FileSizeInBytes must predict.
            Assert.Equal(44 + 8000 / 2 * 2, bytes.Length);
            Assert.Equal(wav.FileSizeInBytes, bytes.Length);
            Assert.Equal(0.5, wav.DurationInSeconds, 3);
            // At least one sample byte is non-zero, so the data is not silence.
            Assert.Contains(bytes.Skip(44), b => b != 0);
        }

        [Fact]
        public void StandardSpeedGivesParisTimingsAndFarnsworthGaps()
        {
            // At 20 words per minute the PARIS timing gives a dot of 1200 / 20 = 60 ms, a dash and
            // letter gap of 3 dots (180 ms) and a word gap of 7 dots (420 ms); with a Farnsworth
            // speed of 10 the dot stays 60 ms but the letter gap doubles to 360 ms.
            var speed = new StandardMorseSpeed(20);
            var farnsworth = new StandardMorseSpeed(20, 10);

            Assert.Equal(60, speed.DotDurationInMiliseconds);
            Assert.Equal(180, speed.DashDurationInMiliseconds);
            Assert.Equal(180, speed.LettersSeparatorMiliSeconds);
            Assert.Equal(420, speed.WordsSeparatorMiliSeconds);
            Assert.Equal(60, farnsworth.DotDurationInMiliseconds);
            Assert.Equal(360, farnsworth.LettersSeparatorMiliSeconds);
        }

        [Fact]
        public void SettingsArePersistedInThePreferencesOfTheDevice()
        {
            // A new temporary device folder makes the preferences start empty, so reading 600 back
            // through a second instance proves it was stored.
            Phone.Folder = Path.Combine(Path.GetTempPath(), "morse-test-" + Guid.NewGuid());
            var settings = new ApplicationSettings(new SettingsRepository());

            settings.ToneFrequency = 600;
            settings.LettersSeparator = " ";

            var again = new ApplicationSettings(new SettingsRepository());
            Assert.Equal(600, again.ToneFrequency);
            Assert.Equal(" ", again.LettersSeparator);
            Assert.Contains("600", File.ReadAllText(Path.Combine(Phone.Folder, "preferences.json")));
        }
    }
}
