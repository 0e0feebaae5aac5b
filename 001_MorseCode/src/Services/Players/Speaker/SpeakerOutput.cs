/*
 * Plays Morse code through the speaker by building the five sounds once in PrepareForSendingAsync.
 * Each Sent call then asks the platform dot/dash player to play the matching sound. The sounds
 * take their lengths from Speed and their pitch, volume, noise and sample rate from the properties
 * at preparation time, so later changes apply only at the next preparation. Calls go in the order:
 * prepare, Sent methods, end of message, cleanup. Cleanup releases the player and clears it, and
 * the Sent methods need it set.
 */
using MorseCode.Models.Sounds;
using MorseCode.Services.Players.SendingSpeed;
using System;
using System.Threading;
using Xamarin.Forms;

namespace MorseCode.Services.Players.Speaker
{
    public class SpeakerOutput : IMorsePlayerOutput
    {
        /// <summary>
        /// Null until PrepareForSendingAsync resolves it, and null again after
        /// CleanupAfterSendingAsync.
        /// </summary>
        private IDotDashSoundsPlayer DotDashSoundsPlayer { get; set; }
        private Sound dotSound;
        private Sound dashSound;
        private Sound separatorBetweenSymbolsSound;
        private Sound separatorBetweenLettersSound;
        private Sound separatorBetweenWordsSound;

        /// <summary>
        /// Defaults: an 880 Hz tone at volume 100, with 44100 samples per second.
        /// </summary>
        public int Frequency { get; set; } = 880;
        public double Volume { get; set; } = 100;
        public double NoiseAmount { get; set; }
        public int SamplesPerSecond { get; set; } = 44100;
        public IMorseSpeed Speed { get; set; }

        #pragma warning disable RECS0092 // Convert field to readonly
        private Random rand = new Random();
        #pragma warning restore RECS0092 // Convert field to readonly

        public SpeakerOutput(IMorseSpeed speed)
        {
            Speed = speed;
        }

        public async System.Threading.Tasks.Task<PrepareForSendingResult> PrepareForSendingAsync(CancellationToken cancellationToken = default)
        {
            // Resolved again on each preparation; a missing platform service is logged and
            // returned as an error result instead of throwing.
            DotDashSoundsPlayer = DependencyService.Get<IDotDashSoundsPlayer>();

            if (DotDashSoundsPlayer == null)
            {
                Logger.LogError("No IDotDashSoundsPlayer service was obtained by DependencyService.Get.");
                return PrepareForSendingResult.ErrorResult("No IDotDashSoundsPlayer service was obtained by DependencyService.Get.");
            }

            // The smoothing length depends only on the dot duration and is applied to both the dot
            // and the dash tone.
            int smoothingFramesCountForCutout = MorseSound.GetSmoothingFramesCount(Speed.DotDurationInSeconds, SamplesPerSecond);

            dotSound = new Tone(Speed.DotDurationInSeconds, Frequency, Volume, SamplesPerSecond, smoothingFramesCountForCutout);
            dashSound = new Tone(Speed.DashDurationInSeconds, Frequency, Volume, SamplesPerSecond, smoothingFramesCountForCutout);
            separatorBetweenSymbolsSound = new Silence(Speed.SymbolSeparatorSeconds, SamplesPerSecond);
            separatorBetweenLettersSound = new Silence(Speed.LettersSeparatorSeconds, SamplesPerSecond);
            separatorBetweenWordsSound = new Silence(Speed.WordsSeparatorSeconds, SamplesPerSecond);

            // Noise is mixed into all five sounds, the silences included, but only when the player
            // reports support for it; otherwise the sounds are left without noise.
            if (DotDashSoundsPlayer.SupportsNoise)
            {
                dotSound = dotSound.WithAddedNoise(NoiseAmount, rand);
                dashSound = dashSound.WithAddedNoise(NoiseAmount, rand);
                separatorBetweenSymbolsSound = separatorBetweenSymbolsSound.WithAddedNoise(NoiseAmount, rand);
                separatorBetweenLettersSound = separatorBetweenLettersSound.WithAddedNoise(NoiseAmount, rand);
                separatorBetweenWordsSound = separatorBetweenWordsSound.WithAddedNoise(NoiseAmount, rand);
            }

            // Checked after the sounds are built and again after the player is created, so a
            // cancel during either step skips the remaining work.
            if (cancellationToken.IsCancellationRequested)
            {
                return PrepareForSendingResult.CancelledResult();
            }

            // Player should start 'warming-up' (creating sound resources, preparing audio session, etc.).
            await DotDashSoundsPlayer.CreatePlayerAsync(dotSound, dashSound, separatorBetweenSymbolsSound, separatorBetweenLettersSound, separatorBetweenWordsSound, NoiseAmount, cancellationToken).ConfigureAwait(false);

            if (cancellationToken.IsCancellationRequested)
            {
                return PrepareForSendingResult.CancelledResult();
            }

            // This should be last statement before exiting this method. This way everything is ready for actually
            // playing sounds that have been previously generated.
            await DotDashSoundsPlayer.PlayStartOfMessageAsync(cancellationToken).ConfigureAwait(false);

            return PrepareForSendingResult.SuccessResult();
        }

        public System.Threading.Tasks.Task CleanupAfterSendingAsync()
        {
            // Calling this twice, or before any preparation, does nothing further because of the
            // null-conditional call.
            DotDashSoundsPlayer?.ReleasePlayer();
            DotDashSoundsPlayer = null;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public System.Threading.Tasks.Task SentDotAsync(CancellationToken cancellationToken)
        {
            // Requires a successful PrepareForSendingAsync; before it, or after cleanup, the
            // player property is null. The same holds for every Sent method below.
            return DotDashSoundsPlayer.PlayDotAsync(cancellationToken);
        }

        public System.Threading.Tasks.Task SentDashAsync(CancellationToken cancellationToken)
        {
            return DotDashSoundsPlayer.PlayDashAsync(cancellationToken);
        }

        public System.Threading.Tasks.Task SentSeparatorBetweenSymbolsAsync(CancellationToken cancellationToken)
        {
            return DotDashSoundsPlayer.PlaySeparatorBetweenSymbolsAsync(cancellationToken);
        }

        public System.Threading.Tasks.Task SentSeparatorBetweenLettersAsync(CancellationToken cancellationToken)
        {
            return DotDashSoundsPlayer.PlaySeparatorBetweenLettersAsync(cancellationToken);
        }

        public System.Threading.Tasks.Task SentSeparatorBetweenWordsAsync(CancellationToken cancellationToken)
        {
            return DotDashSoundsPlayer.PlaySeparatorBetweenWordsAsync(cancellationToken);
        }

        public System.Threading.Tasks.Task SentEndOfMessageAsync(CancellationToken cancellationToken)
        {
            return DotDashSoundsPlayer.PlayEndOfMessageAsync(cancellationToken);
        }
    }
}
