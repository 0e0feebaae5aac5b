using System.Threading;
using System.Threading.Tasks;
using MorseCode.Services.Players.SendingSpeed;

namespace MorseCode.Services.Players
{
    /// <summary>
    ///     Output to which Morse code is sent symbol by symbol.
    ///     Pausing between sent parts of Morse alphabet symbols is performed in implementors of this interface.
    /// </summary>
    public interface IMorsePlayerOutput
    {
        /// <summary>
        /// Write-only; set it before sending so pauses use the current timing.
        /// </summary>
        IMorseSpeed Speed { set; }

        /// <summary>
        /// Must succeed before any Sent call; it may wait for the user to grant a permission.
        /// </summary>
        Task<PrepareForSendingResult> PrepareForSendingAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Call after sending even when it was cancelled, to release the device.
        /// </summary>
        Task CleanupAfterSendingAsync();

        /// <summary>
        ///     Sending dot symbol.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task SentDotAsync(CancellationToken cancellationToken);

        /// <summary>
        ///     Sending dash symbol.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task SentDashAsync(CancellationToken cancellationToken);

        /// <summary>
        ///     Sending the pause between symbols of a letter.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task SentSeparatorBetweenSymbolsAsync(CancellationToken cancellationToken);

        /// <summary>
        ///     Sending the pause between letters.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task SentSeparatorBetweenLettersAsync(CancellationToken cancellationToken);

        /// <summary>
        ///     Sending the pause between words.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task SentSeparatorBetweenWordsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Closes the message so the output can stop cleanly.
        /// </summary>
        Task SentEndOfMessageAsync(CancellationToken cancellationToken);
    }
}
