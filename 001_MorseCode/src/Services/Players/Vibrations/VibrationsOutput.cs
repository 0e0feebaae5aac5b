/*
 * Plays Morse code as vibrations: each dot or dash starts the motor, waits its length from Speed
 * and then stops it, while gaps are plain delays. Durations are read from Speed on every call, so
 * a new speed takes effect at the next signal.
 */
using MorseCode.Services.Players.SendingSpeed;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MorseCode.Services.Players.Vibrations
{
    public class VibrationsOutput : IMorsePlayerOutput
    {
        public IMorseSpeed Speed { get; set; }

        public VibrationsOutput(IMorseSpeed speed)
        {
            Speed = speed;
        }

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
            return Task.Delay(TimeSpan.FromMilliseconds(Speed.SymbolSeparatorMiliSeconds), cancellationToken);
        }

        public Task SentSeparatorBetweenLettersAsync(CancellationToken cancellationToken)
        {
            return Task.Delay(TimeSpan.FromMilliseconds(Speed.LettersSeparatorMiliSeconds), cancellationToken);
        }

        public Task SentSeparatorBetweenWordsAsync(CancellationToken cancellationToken)
        {
            return Task.Delay(TimeSpan.FromMilliseconds(Speed.WordsSeparatorMiliSeconds), cancellationToken);
        }

        public Task SentEndOfMessageAsync(CancellationToken cancellationToken)
        {
            // Nothing is played at the end of a message.
            return Task.CompletedTask;
        }

        public Task<PrepareForSendingResult> PrepareForSendingAsync(CancellationToken cancellationToken = default)
        {
            // No setup is needed and the token is not checked.
            return Task.FromResult(PrepareForSendingResult.SuccessResult());
        }

        public Task CleanupAfterSendingAsync()
        {
            try
            {
                Vibration.Cancel();
            }
            catch
            {
                // It's just a best effort attempt to turn off the vibrations, so if it fails it doesn't matter.
            }
            return Task.CompletedTask;
        }

        private async Task SendSignalAsync(int milliseconds, CancellationToken cancellationToken)
        {
            // Documentation says that this is how you emulate the behaviour of a turned on vibration motor.
            Vibration.Vibrate(TimeSpan.FromMilliseconds(5000));
            // If the token is cancelled, Task.Delay throws and the Vibration.Cancel below is
            // skipped. The motor then runs until CleanupAfterSendingAsync or the 5 s limit stops
            // it.
            await Task.Delay(milliseconds, cancellationToken).ConfigureAwait(false);

            Vibration.Cancel();
        }
    }
}
