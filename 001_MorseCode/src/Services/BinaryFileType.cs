namespace MorseCode.Services
{
    /// <summary>
    ///     Type of file being shared or saved or being loaded.
    /// </summary>
    public enum BinaryFileType
    {
        /// <summary>
        ///     Simple JSON file containing learning history - with all learning sessions, questions and answers...
        /// </summary>
        LearningHistoryJson,

        /// <summary>
        /// Wav is saved raw, while WavCompressAsMp4 requests compression first.
        /// </summary>
        Wav,
        WavCompressAsMp4,
        Txt
    }
}
