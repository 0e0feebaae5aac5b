using System;
using System.Collections.Generic;

namespace MorseCode.Models
{
    // Encapsulates learning statistics for one character for one learning session
    public class LearningCharacterBasicStatistics
    {
        public string Character { get; set; }
        /// <summary>
        /// Only the date part is shown, so the time part does not matter.
        /// </summary>
        public DateTime AppeardFirstTime { get; set; }  // Shown in Learning Level Detail page, do not need include time
        public string AppeardFirstTimeAsString => AppeardFirstTime.ToShortDateString();  // for Learning Level Detail page
        public DateTime AppeardLastTime { get; set; }  // Shown in Learning Level Detail page, do not need include time
        public string AppeardLastTimeDateAsString => AppeardLastTime.ToShortDateString();  // for Learning Level Detail page
        public int CorrectlyAnswered { get; set; }
        public int IncorrectlyAnswered { get; set; }
        public int Answered => CorrectlyAnswered + IncorrectlyAnswered;
        public bool AnsweredAtLeastOnce => Answered > 0;

        /// <summary>
        /// Per-session rows for this character; they are not summed into the counters above.
        /// </summary>
        public List<LearningCharacterBasicStatisticsItem> Items { get; set; }

        /// <summary>
        /// Percentage from 0 to 100, e.g. 3 correct of 4 gives 75; zero answers gives 0 instead of
        /// a division by zero.
        /// </summary>
        public double CorrectAnswersPercentage
        {
            get
            {
                int totalAnswers = CorrectlyAnswered + IncorrectlyAnswered;
                return totalAnswers == 0 ? 0 : 100 * (CorrectlyAnswered / (double)totalAnswers);
            }
        }

        // returns double from 0.0 (0%) to 1.0 (100)
        public double? SuccessRate
        {
            get
            {
                int totalAnswers = CorrectlyAnswered + IncorrectlyAnswered;
                return totalAnswers == 0 ? null : (double?)(CorrectlyAnswered / (double)totalAnswers);
            }
        }

        public override string ToString() => Character;
    }
}
