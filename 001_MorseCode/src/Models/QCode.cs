namespace MorseCode.Models
{
    public class QCode
    {
        /// <summary>
        /// Stored in upper case, so lookups should compare in upper case.
        /// </summary>
        public string Code { get; set; } // all uppercase
        public string Meaning { get; set; } // short expression
        public string MeaningQuestion { get; set; } // short expression, declarative or question

        public override string ToString() => Code + " = " + Meaning + " " + MeaningQuestion;
    }
}
