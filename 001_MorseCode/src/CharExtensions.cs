/*
 * Treats only line feed and carriage return as new-line characters.
 */
namespace MorseCode
{
    public static class CharExtensions
    {
        public static bool IsNewLine(this char ch)
        {
            return ch == '\n' || ch == '\r';
        }
    }
}
