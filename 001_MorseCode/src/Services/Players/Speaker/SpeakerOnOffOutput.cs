using Xamarin.Forms;
using System.Threading.Tasks;

namespace MorseCode.Services.Players.Speaker
{
    /// <summary>
    /// On/off tone output that passes the sound settings to the platform player.
    /// </summary>
    public class SpeakerOnOffOutput : IOnOffOutput
    {
        /// <summary>
        /// Resolved through DependencyService in the constructor; every member assumes the result
        /// is not null.
        /// </summary>
        private IPlatformOnOffSoundPlayer PlatformOnOffSoundPlayer { get; set; }

        public int Frequency
        {
            set
            {
                // These setters go straight to the platform player and nothing is stored here, so
                // the values cannot be read back.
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

        /// <summary>
        /// Returns the platform player's result, so a failed preparation reaches the caller.
        /// </summary>
        public async Task<PrepareForSendingResult> PrepareForSendingAsync()
        {
            return await PlatformOnOffSoundPlayer.PrepareForSendingAsync().ConfigureAwait(false);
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
