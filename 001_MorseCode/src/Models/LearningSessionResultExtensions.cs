/*
 * Converts stored session rows to models and folds several session results into one combined
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MorseCode.Models
{
    public static class LearningSessionResultExtensions
    {
        public static List<LearningSessionResult> ToModel(this List<LearningSessionResultDb> list) => list.Select(m => m.ToModel()).ToList();

        /// <summary>
        /// Adds up answer counts and learning times, and weights each session's average answer time
        /// by its number of answers, so the combined average is per answer, not per session.
        /// </summary>
        public static LearningSessionResult AggregateToSingleSession(this List<LearningSessionResult> list)
        {
            var correct = 0;
            var incorrect = 0;
            var averageTimeMilliseconds = 0.0;
            var totalTime = TimeSpan.Zero;

            foreach (var session in list)
            {
                correct += session.CorrectAnswersCount;
                incorrect += session.IncorrectAnswersCount;
                var count = session.CorrectAnswersCount + session.IncorrectAnswersCount;
                averageTimeMilliseconds += session.AverageAnswerTime.TotalMilliseconds * count;
                totalTime = totalTime.Add(session.LearningTime);
            }


            // For example 10 answers at 2 s and 30 answers at 1 s give (20000 + 30000) / 40 = 1250
            // ms; with no answers at all, an empty list included, the average is zero.
            if (correct + incorrect > 0)
                averageTimeMilliseconds = averageTimeMilliseconds / (correct + incorrect);
            else
                averageTimeMilliseconds = 0;

            // SessionCompleted is the latest session date, and DefaultIfEmpty makes an empty list
            // give DateTime.MinValue instead of throwing; Id and Items stay unset.
            return new LearningSessionResult
            {
                CorrectAnswersCount = correct,
                IncorrectAnswersCount = incorrect,
                LearningTime = totalTime,
                AverageAnswerTime = TimeSpan.FromMilliseconds(averageTimeMilliseconds),
                SessionCompleted = list.Select(session => session.SessionCompleted).DefaultIfEmpty().Max()
            };
        }
    }
}
