/*
 * Reverses each run of dots and dashes in place and copies every other character as a separator,
 * so "-.. .-" becomes "..- -.".
 */
using System.Text;

namespace MorseCode.Services.SimpleCiphers
{
    /// <summary>
    /// Reverses the dots and dashes of each code; separators stay in place.
    /// </summary>
    public static class CodesReverser
    {
        public static string Apply(string morseCode)
        {
            var result = new StringBuilder(morseCode.Length);
            int start = 0;
            // Running up to i == Length flushes the last run; an empty input gives an empty
            // string.
            for (int i = 0; i <= morseCode.Length; i++)
            {
                if (i < morseCode.Length && (MorseTextConstants.IsDot(morseCode[i]) || MorseTextConstants.IsDash(morseCode[i])))
                {
                    continue;
                }

                // Copies the run from start to i-1 backwards; two separators in a row give an
                // empty run.
                for (int j = i - 1; j >= start; j--)
                {
                    result.Append(morseCode[j]);
                }
                if (i < morseCode.Length)
                {
                    result.Append(morseCode[i]);
                }
                start = i + 1;
            }
            return result.ToString();
        }
    }
}
