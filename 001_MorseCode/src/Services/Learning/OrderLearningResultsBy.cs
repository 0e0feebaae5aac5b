namespace MorseCode.Services.Learning
{
    /// <summary>
    ///     Order by the character or by a statistic of the results.
    /// </summary>
    public enum OrderLearningResultsBy
    {
        /// <summary>
        /// Sort key for learning result lists.
        /// </summary>
        Character,

        Count,

        SuccessRate,

        AverageAnswerTime
    }
}
