/*
 * Drives the torch through Xamarin.Essentials: no setup is needed, toggling maps to turning it on
 * or off, and a blink lights it for the given time.
 */
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MorseCode.Services
{
    /// <summary>
    /// Flashlight through Xamarin.Essentials, used where no faster platform service is wanted.
    /// </summary>
    public class FlashlightServiceDefaultImplementation : IFlashlightService
    {
        public Task InitAsync()
        {
            return Task.CompletedTask;
        }

        public Task ToggleTorchAsync(bool switchOn)
        {
            return switchOn ? Flashlight.TurnOnAsync() : Flashlight.TurnOffAsync();
        }

        public async Task BlinkAsync(int milliseconds, CancellationToken cancellationToken)
        {
            await Flashlight.TurnOnAsync();
            // The finally turns the torch off even when the token cancels the delay; the
            // cancellation exception still reaches the caller afterwards.
            try
            {
                await Task.Delay(milliseconds, cancellationToken);
            }
            finally
            {
                await Flashlight.TurnOffAsync();
            }
        }

        public Task ReleaseAsync()
        {
            // Releasing only turns the torch off.
            return Flashlight.TurnOffAsync();
        }
    }
}
