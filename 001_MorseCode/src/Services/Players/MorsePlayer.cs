/*
 * Plays a Morse string of dots, dashes and separators through one pluggable output (speaker tone,
 * flashlight or vibrations), one symbol at a time. PlayAsync parses the text with MorseParser and
 * asks the output to prepare. It then loops, awaiting the output call that matches each parsed
 * symbol and adding that symbol's nominal duration from the shared speed to
 * LastPlaybackCorrectDuracion. HasMoreDataToPlay decides when the loop ends and, when the caller's
 * looping delegate asks for it, rewinds the parser to repeat. Once preparation has been attempted
 * the output is cleaned up, and failures come back as ErrorMessage plus a PlayingResult rather
 * than as exceptions.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MorseCode.Services.Players
{
    public class MorsePlayer 
    {
        /// <summary>
        /// Both separators are copied onto a new parser at the start of each PlayAsync, so a change
        /// takes effect on the next call and not on playback already running.
        /// </summary>
        public string CharacterSeparator { get; set; } = "/";
        public string WordsSeparator { get; set; } = "//";

        /// <summary>
        /// Sum of the speed's nominal durations for everything sent in the last PlayAsync. For
        /// example, with a 60 ms dot, a 180 ms dash and a 60 ms symbol gap, ".-" gives 60 + 60 +
        /// 180 = 300. It is reset to 0 only after preparation succeeds.
        /// </summary>
        public long LastPlaybackCorrectDuracion { get; private set; }

        private long lastPlaybackRealDuracion;

        private long LastPlaybackRealDuracion { set => this.lastPlaybackRealDuracion = value; }

        public string ErrorMessage { get; private set; }

        private MorseCode.Services.Players.SendingSpeed.IMorseSpeed speed;

        private IMorsePlayerOutput output;

        /// <summary>
        /// The same speed object is handed to the output and kept here, so the pulses the output
        /// produces and the durations summed in PlayAsync come from one source.
        /// </summary>
        public MorsePlayer(IMorsePlayerOutput morsePlayerOutput, MorseCode.Services.Players.SendingSpeed.IMorseSpeed morseSpeed)
        {
            this.output = morsePlayerOutput;
            this.output.Speed = morseSpeed;

            this.speed = morseSpeed;
        }

        public static MorsePlayer CreateWithSpeakerOutput(MorseCode.Services.Players.SendingSpeed.IMorseSpeed morseSpeed, int toneFrequency = 880, double volumePercentage = 100, double noiseAmount = 0, int samplesPerSecond = 44100)
        {
            return new MorsePlayer(new MorseCode.Services.Players.Speaker.SpeakerOutput(morseSpeed)
            {
                Frequency = toneFrequency,
                Volume = volumePercentage,
                NoiseAmount = noiseAmount,
                SamplesPerSecond = samplesPerSecond,
            }, morseSpeed);
        }

        /// <summary>
        /// When useLegacyFlashlight is false, the flashlight service is resolved through
        /// Xamarin.Forms DependencyService, so a platform implementation of IFlashlightService has
        /// to be registered.
        /// </summary>
        public static MorsePlayer CreateWithFlashlightOutput(MorseCode.Services.Players.SendingSpeed.IMorseSpeed morseSpeed, bool useLegacyFlashlight)
        {
            return new MorsePlayer(new Flashlight.FlashlightOutput(morseSpeed, useLegacyFlashlight ? new FlashlightServiceDefaultImplementation() : DependencyService.Get<IFlashlightService>()), morseSpeed);
        }

        public static MorsePlayer CreateWithVibrationsOutput(MorseCode.Services.Players.SendingSpeed.IMorseSpeed morseSpeed)
        {
            return new MorsePlayer(new Vibrations.VibrationsOutput(morseSpeed), morseSpeed);
        }

        /// <summary>
        /// Returns Completed without touching the output for null or empty input, and for a
        /// starting position outside 0..Length-1, which is also logged. Once execution enters the
        /// try block, the finally block runs CleanupAfterSendingAsync, including on the early
        /// returns for failed preparation or cancellation.
        /// </summary>
        public async Task<PlayingResult> PlayAsync(string morseCode, int startingPosition = 0, CancellationToken cancellationToken = default, IProgress<int> progress = null, GetLoopingEnabledWhenPlayingFinished getLoopingEnabledWhenPlayingFinished = null)
        {
            this.ErrorMessage = null;

            if (string.IsNullOrEmpty(morseCode))
            {
                return PlayingResult.Completed;
            }

            if (startingPosition < 0)
            {
                Logger.LogError($"PlayAsync: startingPosition is out of range. Minimum value: 0, actual value: {startingPosition}", null);
                return PlayingResult.Completed;
            }

            // Example: for "-./" (length 3), positions 0 to 2 are accepted, while 3 is logged and
            // playback does not start.
            if (startingPosition > morseCode.Length - 1)
            {
                Logger.LogError($"PlayAsync: startingPosition is out of range. Maximum value: {morseCode.Length - 1}, actual value: {startingPosition}", null);
                return PlayingResult.Completed;
            }

            var morseParser = new MorseParser(morseCode);
            morseParser.LettersSeparator = this.CharacterSeparator;
            morseParser.WordsSeparator = this.WordsSeparator;
            // The parser is configured and positioned before the output is prepared, so a resumed
            // playback starts partway into the text.
            morseParser.MoveTo(startingPosition);

            try
            {
                var prepareForSendingResult = await this.output.PrepareForSendingAsync(cancellationToken).ConfigureAwait(false);
                // Every state other than Success, including waiting for a permission or cancelled,
                // becomes Failed here, and cleanup still runs through the finally block.
                if (!prepareForSendingResult.Success)
                {
                    this.ErrorMessage = prepareForSendingResult.ErrorMessage;
                    return PlayingResult.Failed;
                }

                this.LastPlaybackCorrectDuracion = 0;

                var watch = new Stopwatch();
                watch.Start();

                // Records whether the last item sent was a dot or dash. The inter-symbol gap is
                // sent only between two consecutive dots or dashes inside a letter, because letter
                // and word separators bring their own longer gap.
                var includeSymbolsSeparator = false;
                while (await this.HasMoreDataToPlay(morseParser, cancellationToken, progress, getLoopingEnabledWhenPlayingFinished))
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return PlayingResult.Canceled;
                    }

                    // Reports the parser position before the symbol at it is parsed, that is, the
                    // index of the symbol about to play.
                    progress?.Report(morseParser.Position);

                    var currentSymbol = morseParser.ParseNextSymbol();

                    if (currentSymbol == MorseSymbol.WordSeparator)
                    {
                        await this.output.SentSeparatorBetweenWordsAsync(cancellationToken).ConfigureAwait(false);

                        includeSymbolsSeparator = false;

                        this.LastPlaybackCorrectDuracion += speed.WordsSeparatorMiliSeconds;
                    }
                    else if (currentSymbol == MorseSymbol.LetterSeparator)
                    {
                        await this.output.SentSeparatorBetweenLettersAsync(cancellationToken).ConfigureAwait(false);

                        includeSymbolsSeparator = false;

                        this.LastPlaybackCorrectDuracion += speed.LettersSeparatorMiliSeconds;
                    }
                    else
                    {
                        if (includeSymbolsSeparator)
                        {
                            await this.output.SentSeparatorBetweenSymbolsAsync(cancellationToken).ConfigureAwait(false);

                            includeSymbolsSeparator = false;

                            this.LastPlaybackCorrectDuracion += speed.SymbolSeparatorMiliSeconds;

                            // If cancellation arrives during the gap, the dot or dash is skipped,
                            // and the loop condition together with the check at the top of the
                            // loop then returns Canceled.
                            if (cancellationToken.IsCancellationRequested)
                            {
                                continue;
                            }
                        }

                        if (currentSymbol == MorseSymbol.Dot)
                        {
                            await this.output.SentDotAsync(cancellationToken).ConfigureAwait(false);

                            includeSymbolsSeparator = true;

                            this.LastPlaybackCorrectDuracion += speed.DotDurationInMiliseconds;
                        }
                        else if (currentSymbol == MorseSymbol.Dash)
                        {
                            await this.output.SentDashAsync(cancellationToken).ConfigureAwait(false);

                            includeSymbolsSeparator = true;

                            this.LastPlaybackCorrectDuracion += speed.DashDurationInMiliseconds;
                        }
                    }
                }

                // Elapsed time is read before the watch is stopped.
                this.LastPlaybackRealDuracion = watch.ElapsedMilliseconds;
                watch.Stop();

                // The end-of-message signal is sent only when the run was not cancelled.
                if (!cancellationToken.IsCancellationRequested)
                {
                    await this.output.SentEndOfMessageAsync(cancellationToken).ConfigureAwait(false);
                }
            }
            catch (TaskCanceledException)
            {
                // Outputs that abort their waits with a cancelled task end here as Canceled rather
                // than Failed.
                return PlayingResult.Canceled;
            }
            catch (Exception ex)
            {
                this.ErrorMessage = ex.Message;

                // A permission failure on the flashlight output is replaced with a localized
                // message saying camera permission is needed.
                if (ex is PermissionException && this.output is Flashlight.FlashlightOutput)
                {
                    this.ErrorMessage = Resources.Strings.CameraPermissionIsRequiredForFlashlight;
                }

                // Permission and unsupported-feature errors are returned without being logged,
                // while every other exception is logged.
                if (ex is not PermissionException && ex is not FeatureNotSupportedException)
                {
                    Logger.LogError("MorsePlayer.PlayAsync failed " + ex.Message, ex);
                }
                return PlayingResult.Failed;
            }
            finally
            {
                try
                {
                    // Errors during cleanup are swallowed so they never replace the result already
                    // chosen, and they are logged with the same filter as above.
                    await this.output.CleanupAfterSendingAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    if (ex is not PermissionException && ex is not FeatureNotSupportedException)
                    {
                        Logger.LogError("Releasing output in MorsePlayer.PlayAsync failed " + ex.Message, ex);
                    }
                }
            }

            // Reached after the loop ends normally; a token cancelled during the last symbol still
            // yields Canceled.
            return cancellationToken.IsCancellationRequested ? PlayingResult.Canceled : PlayingResult.Completed;
        }

        /// <summary>
        /// Returns true while the parser still has data. At the end, if the delegate returns true,
        /// it rewinds to position 0 (not to the original starting position), reports that position
        /// and sends a word gap as a pause before repeating. A null delegate means no looping.
        /// </summary>
        private async Task<bool> HasMoreDataToPlay(MorseParser parser, CancellationToken cancellationToken, IProgress<int> progress = null, GetLoopingEnabledWhenPlayingFinished getLoopingEnabledWhenPlayingFinished = null)
        {
            if (!parser.NoMoreDataToRead)
            {
                return true;
            }

            if (getLoopingEnabledWhenPlayingFinished?.Invoke() ?? false)
            {
                parser.MoveToStart();

                progress?.Report(parser.Position);

                // Small delay before repeating
                await this.output.SentSeparatorBetweenWordsAsync(cancellationToken).ConfigureAwait(false);

                // After the pause, cancellation or a parser with no data ends playback instead of
                // repeating it.
                return !cancellationToken.IsCancellationRequested && !parser.NoMoreDataToRead;
            }

            return false;
        }

        public void Release()
        {
        }
    }
}
