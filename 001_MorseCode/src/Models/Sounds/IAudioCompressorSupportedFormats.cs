using System;

namespace MorseCode.Models.Sounds
{
    /// <summary>
    ///     Interface defining supported formats which an audio compressor can handle.
    /// </summary>
    public interface IAudioCompressorSupportedFormats
    {
        /// <summary>
        /// Callers should check this before asking for a size estimate.
        /// </summary>
        bool IsSupported(AudioCompressorFormat format);

        /// <summary>
        ///     Estimates the size of the compressed file for the given duration.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        long EstimateFileSize(AudioCompressorFormat format, TimeSpan duration);
    }
}
