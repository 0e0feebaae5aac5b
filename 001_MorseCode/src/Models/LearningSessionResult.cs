/*
 * Sums up one learning session across the whole level: answer totals, average answer time and
 * total learning time, with derived percentages and localized display strings, and it converts
 * itself to the stored session row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MorseCode.Resources;

namespace MorseCode.Models
{
    // Encapsulate result of one learning session for the whole level
    public class LearningSessionResult
    {
        public int Id { get; set; }
        public DateTime SessionCompleted { get; set; }  // no time part
        public string SessionCompletedDateAsString => SessionCompleted.ToShortDateString();  // for Learning Level Detail page
        public int CorrectAnswersCount { get; set; }
        public int IncorrectAnswersCount { get; set; }
        public int TotalAnswersCount => CorrectAnswersCount + IncorrectAnswersCount;
        public TimeSpan AverageAnswerTime { get; set; }
        public TimeSpan LearningTime { get; set; } // used to measure effectiveness of learning
        /// <summary>
        /// Minutes are the whole part of TotalMinutes and seconds the Seconds component; for
        /// example 125 seconds gives 2 minutes and 5 seconds, with the seconds formatted by
        /// ToStringWithTwoFixedNumbers.
        /// </summary>
        public string LearningTimeFormatted => string.Format(Strings.TimeInMinutesAndSeconds, (int)LearningTime.TotalMinutes, LearningTime.Seconds.ToStringWithTwoFixedNumbers());
        public string AverageAnswerTimeFormattedSeconds => FormatAverageAnswerTime(AverageAnswerTime.TotalSeconds);

        /// <summary>
        /// Static, so an average held as plain seconds can be formatted without a result object.
        /// </summary>
        public static string FormatAverageAnswerTime(double totalSeconds) => string.Format(Strings.TimeInSeconds, totalSeconds.ToStringWithTwoFixedDecimalPlaces());

        public List<LearningSessionResultItem> Items { get; set; }

        /// <summary>
        /// Same ratio as SuccessRate scaled to 0–100, but it returns 0 rather than null when there
        /// are no answers; for example 7 correct and 3 incorrect gives 70.
        /// </summary>
        public double CorrectAnswersPercentage
        {
            get
            {
                int totalAnswers = CorrectAnswersCount + IncorrectAnswersCount;
                return totalAnswers == 0 ? 0 : 100 * (CorrectAnswersCount / (double)totalAnswers);
            }
        }

        // returns double from 0.0 (0%) to 1.0 (100)
        public double? SuccessRate
        {
            get
            {
                int totalAnswers = CorrectAnswersCount + IncorrectAnswersCount;
                return totalAnswers == 0 ? null : (double?)(CorrectAnswersCount / (double)totalAnswers);
            }
        }

        /// <summary>
        /// Copies only the scalar fields; Items is not included, because per-character results have
        /// their own row type keyed by session id.
        /// </summary>
        public LearningSessionResultDb ToDatabase()
        {
            return new LearningSessionResultDb
            {
                Id = Id,
                SessionCompleted = SessionCompleted,
                CorrectAnswersCount = CorrectAnswersCount,
                IncorrectAnswersCount = IncorrectAnswersCount,
                AverageAnswerTime = AverageAnswerTime,
                LearningTime = LearningTime
            };
        }
    }
}
