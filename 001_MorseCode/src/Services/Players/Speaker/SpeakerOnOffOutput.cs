/*
 * Adapts the platform sound player resolved through DependencyService to the on/off output
 * interface, passing the tone settings and each call on to it.
 */
using Xamarin.Forms;
using System.Threading.Tasks;

namespace MorseCode.Services.Players.Speaker
{
    public class SpeakerOnOffOutput : IOnOffOutput
    {
        private IPlatformOnOffSoundPlayer PlatformOnOffSoundPlayer { get; set; }

        /// <summary>
        /// Write-only; the value goes straight to the platform player, as with Volume and
        /// NoiseAmount.
        /// </summary>
        public int Frequency
        {
            set
            {
                PlatformOnOffSoundPlayer.Frequency = value;
            }
        }

        public double Volume
        {
            set
            {
                PlatformOnOffSoundPlayer.Volume = value;
            }
        }

        public double NoiseAmount
        {
            set
            {
                PlatformOnOffSoundPlayer.NoiseAmount = value;
            }
        }

        public SpeakerOnOffOutput()
        {
            PlatformOnOffSoundPlayer = DependencyService.Get<IPlatformOnOffSoundPlayer>();
        }

        public Task CleanupAfterSendingAsync()
        {
            return PlatformOnOffSoundPlayer.CleanupAfterSendingAsync();
        }

        public async Task<PrepareForSendingResult> PrepareForSendingAsync()
        {
            // Returns success once the platform call finishes; any exception from the awaited call
            // propagates instead of becoming an error result, and the same holds for TurnOffAsync
            // and TurnOnAsync.
            await PlatformOnOffSoundPlayer.PrepareForSendingAsync().ConfigureAwait(false);
            return PrepareForSendingResult.SuccessResult();
        }

        public async Task<PrepareForSendingResult> TurnOffAsync()
        {
            await PlatformOnOffSoundPlayer.TurnOffAsync().ConfigureAwait(false);
            return PrepareForSendingResult.SuccessResult();
        }

        public async Task<PrepareForSendingResult> TurnOnAsync()
        {
            await PlatformOnOffSoundPlayer.TurnOnAsync().ConfigureAwait(false);
            return PrepareForSendingResult.SuccessResult();
        }
    }
}
