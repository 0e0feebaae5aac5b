/*
 * Drives the vibration motor as an on/off output: on starts a 5000 ms vibration, off cancels it,
 * and cleanup turns it off. An on state held longer than five seconds stops by itself.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MorseCode.Services.Players.Vibrations
{
    public class VibrationsOnOffOutput : IOnOffOutput
    {
        public Task<PrepareForSendingResult> PrepareForSendingAsync()
        {
            return Task.FromResult(PrepareForSendingResult.SuccessResult());
        }

        public Task CleanupAfterSendingAsync()
        {
            return TurnOffAsync();
        }

        public Task<PrepareForSendingResult> TurnOnAsync()
        {
            // Documentation says that this is how you emulate the behaviour of a turned on vibration motor.
            Vibration.Vibrate(TimeSpan.FromMilliseconds(5000));

            return Task.FromResult(PrepareForSendingResult.SuccessResult());
        }

        public Task<PrepareForSendingResult> TurnOffAsync()
        {
            Vibration.Cancel();

            return Task.FromResult(PrepareForSendingResult.SuccessResult());
        }
    }
}
