/*
 * Drives the device vibrator as a Morse player output. Dots and dashes vibrate for the duration
 * given by Speed and then wait that long, separators only wait, and the end of a message does
 * nothing. ForceRunOnThread chooses how Xamarin.Essentials Vibrate and Cancel are called:
 * directly, inside Task.Run, or on the main thread. With MaximumDurationAndStorno set, each signal
 * requests a long vibration and stops it through CleanupAfterSendingAsync once the signal's delay
 * ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MorseCode.Services.Players.SendingSpeed;

namespace MorseCode.Services.Players.Vibrations
{
    public class VibrationsOutputForTesting : IMorsePlayerOutput
    {
        /// <summary>
        /// A value outside these three members matches no case, so no vibration call is made at
        /// all, though signals still wait their full duration.
        /// </summary>
        public enum ForceThread
        {
            Default = 0,
            Main = 1,
            Background = 2
        }

        public ForceThread ForceRunOnThread { get; set; }
        /// <summary>
        /// When true, the vibrate request no longer sets the signal length; the delay followed by
        /// Cancel does.
        /// </summary>
        public bool MaximumDurationAndStorno { get; set; }

        public IMorseSpeed Speed { get; set; }

        public VibrationsOutputForTesting(IMorseSpeed speed)
        {
            Speed = speed;
        }

        /// <summary>
        /// Uses StandardMorseSpeed.Default as the timing source.
        /// </summary>
        public VibrationsOutputForTesting() : this(StandardMorseSpeed.Default)
        {
        }

        #region IMorsePlayerOutput Members
        public Task SentDotAsync(CancellationToken cancellationToken)
        {
            return SendSignalAsync(Speed.DotDurationInMiliseconds, cancellationToken);
        }

        public Task SentDashAsync(CancellationToken cancellationToken)
        {
            return SendSignalAsync(Speed.DashDurationInMiliseconds, cancellationToken);
        }

        public Task SentSeparatorBetweenSymbolsAsync(CancellationToken cancellationToken)
        {
            //no sound
            return Task.Delay(Speed.SymbolSeparatorMiliSeconds,
                        cancellationToken);
        }

        public Task SentSeparatorBetweenLettersAsync(CancellationToken cancellationToken)
        {
            //no sound
            return Task.Delay(Speed.LettersSeparatorMiliSeconds,
                cancellationToken);
        }

        public Task SentSeparatorBetweenWordsAsync(CancellationToken cancellationToken)
        {
            //no sound
            return Task.Delay(Speed.WordsSeparatorMiliSeconds,
                cancellationToken);
        }

        public Task SentEndOfMessageAsync(CancellationToken cancellationToken)
        {
            //no sound
            return Task.CompletedTask;
        }

        public Task<PrepareForSendingResult> PrepareForSendingAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            return Task.FromResult(PrepareForSendingResult.SuccessResult());
        }

        public async Task CleanupAfterSendingAsync()
        {
            // Exceptions from Cancel are logged and swallowed, so a failed cancel does not reach
            // the caller.
            try
            {
                switch (ForceRunOnThread)
                {
                    case ForceThread.Default:
                        Xamarin.Essentials.Vibration.Cancel();
                        break;
                    case ForceThread.Background:
                        await Task.Run(() => Xamarin.Essentials.Vibration.Cancel());
                        break;
                    case ForceThread.Main:
                        await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(() => Xamarin.Essentials.Vibration.Cancel());
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.LogError("Vibration.Cancel(): " + e.Message, null);
            }
        }
        #endregion

        /// <summary>
        /// The vibrate call is not awaited for its physical length, so the Task.Delay sets how long
        /// the signal lasts.
        /// </summary>
        private async Task SendSignalAsync(int milliseconds, CancellationToken cancellationToken)
        {
            int vibrateMs = MaximumDurationAndStorno
                ? 5 * 1000 //iOS maximum duration
                : milliseconds;

            switch (ForceRunOnThread)
            {
                case ForceThread.Default:
                    Xamarin.Essentials.Vibration.Vibrate(vibrateMs);
                    break;
                case ForceThread.Background:
                    await Task.Run(() => Xamarin.Essentials.Vibration.Vibrate(vibrateMs));
                    break;
                case ForceThread.Main:
                    await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(() => Xamarin.Essentials.Vibration.Vibrate(vibrateMs));
                    break;
                default:
                    break;
            }
            // Waits for the requested milliseconds rather than vibrateMs, so timing is the same in
            // both modes. For example, a 60 ms dot in MaximumDurationAndStorno mode starts a 5000
            // ms vibration, waits 60 ms, and then cancels it.
            await Task.Delay(milliseconds, cancellationToken)
                  .ConfigureAwait(false);

            // This cancel uses the same thread choice as the vibrate call.
            if (MaximumDurationAndStorno)
            {
                await CleanupAfterSendingAsync().ConfigureAwait(false);
            }
        }
    }
}
