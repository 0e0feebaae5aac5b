/*
 * Names the mnemonic schemes a character can have, with None for no mnemonic.
 */
namespace MorseCode.Models
{
    public enum MnemonicType
    {
        None,

        Generic,

        ShortVowelIsDotLongVowelIsDash,

        SylableWithOIsDash,

        SylableWithOOrLongOIsDash,

        SylableWithOOrOnIsDash,

        RussianMelodies
    }
}
