namespace MorseCode.Models
{
    // encapsulate Q code with position in text (can be multiple Q codes in the text)
    public class QCodeWithPosition
    {
        public QCode QCode { get; set; }

        // index of first char of Q code in text, For example 0 for first Q code in text typically preceded only with spaces.
        public int PositionInText { get; set; }

        // number of characters in text representing Q code in text
        public int Length { get; set; }

        // True if this Q code in text has form for question
        public bool HasQuestionForm { get; set; }

        public override string ToString() => $"{PositionInText}: {QCode}";
    }
}
