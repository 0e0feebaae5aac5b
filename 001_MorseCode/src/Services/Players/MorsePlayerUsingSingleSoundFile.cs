/*
 * Plays a whole Morse string as one generated sound instead of one symbol at a time. PlayAsync
 * parses everything from the starting position at once and builds a MorseSound from the tone
 * settings, with padding taken from the learning delay settings. It hands that sound to a platform
 * ISingleWavPlayer resolved through DependencyService, and Release frees that player.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MorseCode.Models.Sounds;
using MorseCode.Services.Players.Speaker;
using MorseCode.Services.Players.SendingSpeed;
using MorseCode.Services.Settings;
using Xamarin.Forms;

namespace MorseCode.Services.Players
{
    public class MorsePlayerUsingSingleSoundFile : IBatchedMorsePlayer
    {
        private IMorseSpeed speed;

        /// <summary>
        /// Resolved once in the constructor and reused by every PlayAsync, which passes a new sound
        /// to CreatePlayerAsync on each call.
        /// </summary>
        private ISingleWavPlayer wavPlayer;

        public string ErrorMessage { get; private set; }

        public double NoiseAmount { get; set; }
        public int Frequency { get; set; } = 880;

        public double Volume { get; set; } = 100;
        
        public int SamplesPerSecond { get; set; } = 44100;

        public MorsePlayerUsingSingleSoundFile(IMorseSpeed morseSpeed, int toneFrequency = 880, double volumePercentage = 100, double noiseAmount = 0, int samplesPerSecond = 44100)
        {
            speed = morseSpeed;
            Frequency = toneFrequency;
            Volume = volumePercentage;
            NoiseAmount = noiseAmount;
            SamplesPerSecond = samplesPerSecond;

            wavPlayer = DependencyService.Get<ISingleWavPlayer>();
        }

        public async Task<PlayingResult> PlayAsync(string morseCode, int startingPosition = 0, CancellationToken cancellationToken = default, IProgress<int> progress = null, string callerNameForErrorReporting = "")
        {
            this.ErrorMessage = null;

            if (string.IsNullOrEmpty(morseCode))
            {
                return PlayingResult.Completed;
            }

            var morseParser = new MorseParser(morseCode);

            morseParser.MoveTo(startingPosition);
            // Unlike MorsePlayer, this class does not range-check the starting position and does
            // not set separators on the parser.
            var symbols = morseParser.ParseToEnd();

            var applicationSettings = new ApplicationSettings(new SettingsRepository());
            // Padding is 0.08 plus the extra delay converted from milliseconds, so 200 ms gives
            // 0.08 + 0.2 = 0.28. The extra delays are static in ApplicationSettings, so this new
            // instance sees values set anywhere else in the process.
            var extraBefore = 0.08 + (applicationSettings.LearningExtraDelayBeforeMs / 1000.0);
            var extraAfter = 0.08 + (applicationSettings.LearningExtraDelayAfterMs / 1000.0);
            
            var sound = new MorseSound(symbols, this.speed, this.Frequency, this.Volume, this.NoiseAmount, extraBefore, extraAfter, this.SamplesPerSecond);

            try
            {
                await this.wavPlayer.CreatePlayerAsync(sound).ConfigureAwait(false);

                await this.wavPlayer.PlayAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // OperationCanceledException also covers TaskCanceledException, so any cancelled
                // wait returns Canceled.
                return PlayingResult.Canceled;
            }
            catch (Exception ex)
            {
                this.ErrorMessage = ex.Message;

                // The log message carries the caller name and the player's additional debug info
                // next to the exception.
                Logger.LogError("Playing using sound from " + callerNameForErrorReporting + " failed. " + this.wavPlayer?.AdditionalDebugInfo, ex);
                return PlayingResult.Failed;
            }

            return PlayingResult.Completed;
        }

        public void Release()
        {
            this.wavPlayer?.ReleasePlayer();
        }
    }
}
