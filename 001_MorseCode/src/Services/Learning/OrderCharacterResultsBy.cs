namespace MorseCode.Services.Learning
{
    /// <summary>
    ///     Order chronologically or by a statistic of the results.
    /// </summary>
    public enum OrderCharacterResultsBy
    {
        /// <summary>
        /// Sort key for per-character statistics.
        /// </summary>
        Date,

        Count,

        SuccessRate,

        AverageAnswerTime
    }
}
