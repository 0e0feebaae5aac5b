namespace MorseCode.Models
{
    public class Question
    {
        public string Text { get; set; } // used to ask user
        /// <summary>
        /// Comparison is exact, so case and spacing must match.
        /// </summary>
        public string CorrectAnswer { get; set; } // correct answer, user must type it precisely
        public string CorrectAnswerForDisplay { get; set; } // if question describe in text should be displayed in Morse code (as text to Morse code translation), it is stored here
        public string AlternativeCorrectAnswer { get; set; } // used only when questions describes meaning of code
        public QuestionType QuestionType { get; set; } // used to ask user
        public MorseCodeItem Item { get; set; }

        /// <summary>
        /// The side that holds Morse: the question text for Morse-to-text, otherwise the expected
        /// answer.
        /// </summary>
        public string AsMorseCode => QuestionType == QuestionType.MorseToText ? Text : CorrectAnswer;

        public override string ToString() => Text + " (=" + CorrectAnswer + ")";
    }
}
