namespace MorseCode.Services
{
    public static class MorseSpeedTools
    {
        /// <summary>
        /// Converts the speed [wpm] to [letter per second].
        /// </summary>
        public static double WordsPerMinuteToLettersPerSecond(double wordsPerMinute)
        {
            // Assumes five letters per word. Example: 12 wpm * 5 / 60 = 1 letter per second.
            return (wordsPerMinute * 5.0) / 60.0;
        }

        /// <summary>
        /// Converts the speed in words per minute to the dot duration in seconds.
        /// </summary>
        public static double WordsPerMinuteToDotSeconds(double wordsPerMinute)
        {
            // Assumes one word lasts 50 dot units. Example: 12 wpm gives 60 / 600 = 0.1 s. 0 wpm
            // gives infinity, not an exception.
            return 60.0 / (wordsPerMinute * 50.0);
        }

        /// <summary>
        /// Converts the speed in words per minute to the dot duration in milliseconds.
        /// </summary>
        public static double WordsPerMinuteToDotMilliseconds(double wordsPerMinute)
        {
            return WordsPerMinuteToDotSeconds(wordsPerMinute) * 1000.0;
        }

        /// <summary>
        /// Converts the dot length in seconds to the speed in words per minute.
        /// </summary>
        /// <param name="dotSeconds">The dot length in seconds.</param>
        /// <returns>The speed in words per minute.</returns>
        public static double DotSecondsToWordsPerMinute(double dotSeconds)
        {
            // Inverse of WordsPerMinuteToDotSeconds. Example: 0.1 s gives 60 / 0.1 / 50 = 12 wpm.
            double wordsPerMinute = 60.0 / dotSeconds / 50.0;
            return wordsPerMinute;
        }
    }
}
