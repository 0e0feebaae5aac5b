using System.Globalization;
using MorseCode.Models;

namespace MorseCode.Services
{
    /// <summary>
    ///     Interface abstracting away setting language and applying to current thread and refreshing the UI.
    /// </summary>
    public interface IApplicationLanguageSetter
    {
        /// <summary>
        /// Takes both the culture and the Morse language version so they change together.
        /// </summary>
        void SetLanguage(CultureInfo ci, LanguageVersion languageVersion);
    }
}
