namespace MorseCode.Services
{
    /// <summary>
    /// Result of guessing which separator a pasted Morse text uses.
    /// </summary>
    public enum DeterminedMorseCodeSeparator
    {
        /// <summary>
        ///     Morse code is separated by forward slash '/', preferred for sharing via Email or Sms as it is simpler.
        /// </summary>
        Slash,
        /// <summary>
        ///     Morse code is separated by spaces, it is more readable.
        /// </summary>
        Space,
        /// <summary>
        ///     We cannot decide if Morse code is separated by slashes or spaces, for example in case of text
        ///     '..--..' (question mark - can be interpreted as U E..)
        /// </summary>
        Unknown,
        /// <summary>
        ///     Text contains other characters than dots and dashes or is empty.
        /// </summary>
        NotMorseCode,
    }
}
