namespace MorseCode.Models.Sounds
{
    /// <summary>
    ///     The format to which .WAV is converted.
    /// </summary>
    public enum AudioCompressorFormat
    {
        /// <summary>
        /// Currently the only target format for compression.
        /// </summary>
        M4A
    }
}
