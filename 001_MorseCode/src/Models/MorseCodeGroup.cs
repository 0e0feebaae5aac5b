/*
 * Classifies a Morse code entry as a letter, a number or another character.
 */
namespace MorseCode.Models
{
    public enum MorseCodeGroup
    {
        Letter,

        Number,

        Other
    }
}
