/*
 * Swaps each dot for '-' and each dash for '.', leaving other characters, so ".-/" becomes "-./".
 */
using System.Linq;

namespace MorseCode.Services.SimpleCiphers
{
    public static class DotsAndDashesSwitcher
    {
        public static string Apply(string morseCode)
        {
            return new string(morseCode.Select(c => MorseTextConstants.IsDot(c) ? '-' : MorseTextConstants.IsDash(c) ? '.' : c).ToArray());
        }
    }
}
