/*
 * Bit flags: None is zero, and the two switch values use separate bits that may combine.
 */
using System;

namespace MorseCode.Models
{
    [Flags]
    public enum MorseCodeSpecialMeaning
    {
        None = 0,

        SwitchFromInternationalToWabun = 0x1,

        SwitchFromWabunToInternational = 0x2
    }
}
