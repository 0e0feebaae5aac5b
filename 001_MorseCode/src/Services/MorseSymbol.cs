/*
 * Tokens a Morse sequence is split into, plus Unknown and an End marker.
 */
namespace MorseCode.Services
{
    public enum MorseSymbol
    {
        Dot,

        Dash,

        LetterSeparator,

        WordSeparator,

        Unknown,

        End
    }
}
