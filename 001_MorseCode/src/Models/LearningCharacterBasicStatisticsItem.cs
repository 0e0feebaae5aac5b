/*
 * Holds one character's answer counts and average answer time for one learning session and derives
 * its success rate and the texts shown on the level detail page.
 */
using System;

namespace MorseCode.Models
{
    // Encapsulates learning (progress) statistics for one character for one learning session
    public class LearningCharacterBasicStatisticsItem
    {
        public string Character { get; set; } // e.g. "A"
        public MorseCodeGroup CharacterGroup { get; set; }
        public int SessionId { get; set; }
        public DateTime SessionCompleted { get; set; }  // no time part
        public string SessionCompletedDateAsString => SessionCompleted.ToShortDateString();  // for Learning Level Detail page
        public int CorrectlyAnswered { get; set; }
        public int IncorrectlyAnswered { get; set; }
        public int Answered => CorrectlyAnswered + IncorrectlyAnswered;
        public bool AnsweredAtLeastOnce => Answered > 0;

        /// <summary>
        /// A fraction from 0.0 to 1.0, or null when nothing was answered rather than a division by
        /// zero; for example 3 correct and 1 incorrect gives 3 / 4.0 = 0.75.
        /// </summary>
        public double? SuccessRate
        {
            get
            {
                if (AnsweredAtLeastOnce)
                {
                    return CorrectlyAnswered / (double)Answered;
                }

                return null;
            }
        }

        public TimeSpan AverageAnswerTime { get; set; } = TimeSpan.Zero;

        /// <summary>
        /// Puts the total seconds, formatted to two decimal places, into the localized
        /// TimeInSeconds pattern; the default TimeSpan.Zero shows zero seconds.
        /// </summary>
        public string AverageAnswerTimeFormattedSeconds => string.Format(Resources.Strings.TimeInSeconds, AverageAnswerTime.TotalSeconds.ToStringWithTwoFixedDecimalPlaces());

        public override string ToString() => $"{Character} - {SessionCompleted}";
    }
}
