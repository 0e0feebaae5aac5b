namespace MorseCode.Services.Learning
{
    /// <summary>
    ///     Type of question to generate.
    /// </summary>
    public enum GenerateQuestionType
    {
        TextToMorse,

        MorseToText,

        Both
    }
}
