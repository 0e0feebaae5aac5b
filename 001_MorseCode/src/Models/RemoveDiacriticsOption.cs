namespace MorseCode.Models
{
    /// <summary>
    ///     Specified what to do when converting characters which have no representation in Morse code.
    /// </summary>
    public enum RemoveDiacriticsOption
    {
        /// <summary>
        /// Keeps characters with diacritics unchanged when converting.
        /// </summary>
        Preserve,
        RemoveIfLetterIsNotFound
    }
}
