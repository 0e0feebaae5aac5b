/*
 * Classifies one character as a Morse dot or dash, each test accepting several look-alike symbols.
 */
namespace MorseCode.Services
{
    public static class MorseTextConstants
    {
        public static bool IsDot(char character)
        {
            return character == '.' || character == '·' || character == '•' || character == '*';
        }

        public  static bool IsDash(char character)
        {
            // Underscore and equals sign also count as dashes.
            return character == '-' || character == '−' || character == '‐' || character == '‑' || character == '‒' || character == '–' || character == '—' || character == '―' || character == '_' || character == '=';
        }
    }
}
