using System.Threading;
using System.Threading.Tasks;
using MorseCode.Models.Sounds;

namespace MorseCode.Services.Players.Speaker
{
    /// <summary>
    ///     Allows playing single WAV file as a sound.
    ///     Clients need to create the player and release it after usage and they call Play() in a thread on
    ///     their own.
    /// </summary>
    public interface ISingleWavPlayer
    {
        /// <summary>
        /// Must be called before PlayAsync.
        /// </summary>
        Task CreatePlayerAsync(Sound sound);

        /// <summary>
        /// Pair with CreatePlayerAsync to free the sound.
        /// </summary>
        void ReleasePlayer();

        /// <summary>
        ///     Additional information for logging error messages.
        /// </summary>
        string AdditionalDebugInfo { get; }

        /// <summary>
        /// Plays the sound once; it may be cancelled.
        /// </summary>
        Task PlayAsync(CancellationToken cancellationToken = default);
    }
}
