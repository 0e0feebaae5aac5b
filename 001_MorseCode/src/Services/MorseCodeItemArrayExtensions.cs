/*
 * Rewrites, in place, every item of the array with its form that uses the given delimiter between
 * parts of its Morse code.
 */
using MorseCode.Models;

namespace MorseCode.Services
{
    public static class MorseCodeItemArrayExtensions
    {
        public static void ChangeMorseCodesDelimiter(this MorseCodeItem[] morseCodes, string newCodesDelimiter)
        {
            for (int i = 0; i < morseCodes.Length; i++)
            {
                // Each slot gets the result of GetWithChangedCodesDelimiter, so items without '/'
                // keep their reference and changed items are swapped out.
                morseCodes[i] = morseCodes[i].GetWithChangedCodesDelimiter(newCodesDelimiter);
            }
        }
    }
}
