/*
 * Returns a Morse code item whose '/' delimiters are replaced by a new delimiter; items without
 * '/' come back unchanged, as the same instance.
 */
using System;
using System.Linq;
using MorseCode.Models;

namespace MorseCode.Services
{
    public static class MorseCodeItemExtensions
    {
        public static MorseCodeItem GetWithChangedCodesDelimiter(this MorseCodeItem morseCode, string newCodesDelimiter)
        {
            if (morseCode.MorseCode.Contains('/'))
            {
                // The replacement is made on the object returned by Clone, not on the item the
                // caller passed in.
                morseCode = morseCode.Clone();
                char originalCodesDelimiter = '/';
                string originalCodesDelimiterAsString = originalCodesDelimiter.ToString();
                morseCode.MorseCode = morseCode.MorseCode.Replace(originalCodesDelimiterAsString, newCodesDelimiter);
            }

            return morseCode;
        }
    }
}
