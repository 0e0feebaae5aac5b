using MorseCode.Models;

namespace MorseCode.Services
{
    /// <summary>
    ///     Method encapsulating all hard problems of automatic detection of input text language and direction of
    ///     translation,
    ///     expanding hard-coded QCodes, recognizing which command needs to be inserted and canonicalizing both
    ///     translated and non translated text.
    /// </summary>
    public interface ITranslationService
    {
        /// <summary>
        /// One call detects the direction and returns both translated and canonical text.
        /// </summary>
        TranslationResult Translate(string text);
    }
}
