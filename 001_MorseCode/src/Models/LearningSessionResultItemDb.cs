/*
 * SQLite row for one character's result in one session, linked to that session only through
 * SessionId.
 */
using System;
using SQLite;

namespace MorseCode.Models
{
    [Table("LearningSessionItem")]
    public class LearningSessionResultItemDb
    {
        public int SessionId { get; set; }
        public string Character { get; set; } // e.g. "Š"
        public MorseCodeGroup CharacterGroup { get; set; }
        public int CorrectlyAnswered { get; set; }
        public int IncorrectlyAnswered { get; set; }

        public TimeSpan AverageAnswerTime { get; set; } = TimeSpan.Zero;

        /// <summary>
        /// SessionId is dropped in the conversion, so the returned model does not record which
        /// session it came from.
        /// </summary>
        public LearningSessionResultItem ToModel() =>
            new LearningSessionResultItem
            {
                Character = Character,
                CharacterGroup = CharacterGroup,
                CorrectlyAnswered = CorrectlyAnswered,
                IncorrectlyAnswered = IncorrectlyAnswered,
                AverageAnswerTime = AverageAnswerTime
            };
    }
}
