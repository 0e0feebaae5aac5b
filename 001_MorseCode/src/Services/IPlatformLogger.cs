namespace MorseCode.Services
{
    /// <summary>
    ///     Interface abstracting away platform specific logging.
    /// </summary>
    public interface IPlatformLogger
    {
        /// <summary>
        ///     Easier logging if we want to distinguish various logging levels.
        /// </summary>
        /// <param name="message"></param>
        void LogError(string message);

        /// <summary>
        /// Each level maps to the matching platform log severity.
        /// </summary>
        void LogWarning(string message);

        void LogInfo(string message);

        void LogDebug(string message);
    }
}
