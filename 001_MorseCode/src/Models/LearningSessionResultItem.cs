/*
 * Holds one character's answer counts and average answer time within one learning session, derives
 * its success rate and display text, and converts itself to a stored row.
 */
using System;

namespace MorseCode.Models
{
    // Encapsulate result of one char in learning session
    public class LearningSessionResultItem
    {
        public string Character { get; set; }
        public MorseCodeGroup CharacterGroup { get; set; }
        public int CorrectlyAnswered { get; set; }
        public int IncorrectlyAnswered { get; set; }
        public int Answered => CorrectlyAnswered + IncorrectlyAnswered;
        public bool AnsweredAtLeastOnce => Answered > 0;

        /// <summary>
        /// A fraction from 0.0 to 1.0, or null when nothing was answered; for example 1 correct and
        /// 3 incorrect gives 0.25.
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

        public string AverageAnswerTimeFormattedSeconds => string.Format(Resources.Strings.TimeInSeconds, AverageAnswerTime.TotalSeconds.ToStringWithTwoFixedDecimalPlaces());

        /// <summary>
        /// Shows correct/incorrect, not correct/total: "A - 3/1" means 3 right answers and 1 wrong
        /// one.
        /// </summary>
        public override string ToString() => $"{Character} - {CorrectlyAnswered}/{IncorrectlyAnswered}";

        /// <summary>
        /// This model does not keep a session id, so the caller passes the id of the saved session
        /// row.
        /// </summary>
        public LearningSessionResultItemDb ToDatabase(int sessionId) =>
            new LearningSessionResultItemDb
            {
                SessionId = sessionId,
                Character = Character,
                CharacterGroup = CharacterGroup,
                CorrectlyAnswered = CorrectlyAnswered,
                IncorrectlyAnswered = IncorrectlyAnswered,
                AverageAnswerTime = AverageAnswerTime
            };
    }
}
