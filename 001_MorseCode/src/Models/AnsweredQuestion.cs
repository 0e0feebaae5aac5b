using System;
namespace MorseCode.Models
{
    // Class represents answered question during learning for statistics and showing result of question to user
    public class AnsweredQuestion
    {
        private string userAnswer;

        public Question Question { get; set; }
        /// <summary>
        /// Write-only; the stored answer is kept in a private field and never read back out here.
        /// </summary>
        public string UserAnswer { set { userAnswer = value; } }
        public bool IsCorrect { get; set; }
        /// <summary>
        /// Null when no answer time was recorded; it stays null unless set.
        /// </summary>
        public TimeSpan? AnswerTime { get; set; }
    }
}
