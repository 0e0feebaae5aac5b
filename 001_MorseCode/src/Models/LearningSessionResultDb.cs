/*
 * SQLite row for one completed learning session, whose auto-incremented Id is the session id that
 * per-character rows carry; ToModel turns it back into a LearningSessionResult.
 */
using System;
using SQLite;

namespace MorseCode.Models
{
    [Table("LearningSession")]
    public class LearningSessionResultDb
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public DateTime SessionCompleted { get; set; }
        public int CorrectAnswersCount { get; set; }
        public int IncorrectAnswersCount { get; set; }
        public TimeSpan AverageAnswerTime { get; set; }
        public TimeSpan LearningTime { get; set; }
        
        /// <summary>
        /// Items stays null on the returned model; per-character results are read from their own
        /// table.
        /// </summary>
        public LearningSessionResult ToModel() =>
            new LearningSessionResult
            {
                Id = Id,
                SessionCompleted = SessionCompleted,
                CorrectAnswersCount = CorrectAnswersCount,
                IncorrectAnswersCount = IncorrectAnswersCount,
                AverageAnswerTime = AverageAnswerTime,
                LearningTime = LearningTime,
            };
    }
}
