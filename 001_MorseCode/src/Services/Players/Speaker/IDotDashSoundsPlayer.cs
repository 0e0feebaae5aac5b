using System.Threading;
using System.Threading.Tasks;
using MorseCode.Models.Sounds;

namespace MorseCode.Services.Players.Speaker
{
    /// <summary>
    ///     Playing signalling sounds using a platform specific implementation.
    ///     Clients need to create the player and release it after usage and they call PlayDot() / PlayDash() in a thread on
    ///     their own.
    /// </summary>
    public interface IDotDashSoundsPlayer
    {
        /// <summary>
        /// When false, noiseAmount given to CreatePlayerAsync has no effect.
        /// </summary>
        bool SupportsNoise { get; }

        /// <summary>
        /// Builds the player from one sound per symbol and separator; call ReleasePlayer
        /// afterwards.
        /// </summary>
        Task CreatePlayerAsync(Sound dot, Sound dash, Sound separatorBetweenSymbols, Sound separatorBetweenLetters, Sound separatorBetweenWords, double noiseAmount,
                               CancellationToken cancellationToken);

        /// <summary>
        /// Pairs with CreatePlayerAsync; the Play methods need a created player.
        /// </summary>
        void ReleasePlayer();

        Task PlayStartOfMessageAsync(CancellationToken cancellationToken);

        Task PlayDotAsync(CancellationToken cancellationToken);

        Task PlayDashAsync(CancellationToken cancellationToken);

        Task PlaySeparatorBetweenSymbolsAsync(CancellationToken cancellationToken);

        Task PlaySeparatorBetweenLettersAsync(CancellationToken cancellationToken);

        Task PlaySeparatorBetweenWordsAsync(CancellationToken cancellationToken);

        Task PlayEndOfMessageAsync(CancellationToken cancellationToken);
    }
}
