using System;
using System.Threading;
using System.Threading.Tasks;

namespace MorseCode.Services.Players
{
    /// <summary>
    ///     Handles sending morse code. Notice this doesn't inherit from <see cref="IMorsePlayerOutput" />, because implementors
    ///     play the whole morse code at once, it is not symbol by symbol playing.
    /// </summary>
    public interface IBatchedMorsePlayer
    {
        /// <summary>
        /// Describes the last failure; read it after PlayAsync returns Failed.
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// startingPosition lets playback resume mid-text; progress reports the position reached,
        /// and the caller name is for error reports only.
        /// </summary>
        Task<PlayingResult> PlayAsync(string morseCode, int startingPosition = 0, CancellationToken cancellationToken = default, IProgress<int>? progress = null,
            string callerNameForErrorReporting = "");

        /// <summary>
        /// Frees platform playback resources after use.
        /// </summary>
        void Release();
    }
}
