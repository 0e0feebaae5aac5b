namespace MorseCode.Services.Learning
{
    /// <summary>
    ///     Type of medium used to render Morse code question to a user.
    /// </summary>
    public enum MorseQuestionPresentationType
    {
        /// <summary>
        /// How a question is shown: on screen, as sound, or both.
        /// </summary>
        DisplayOnScreen,

        PlayOnSpeaker,

        Both
    }
}
