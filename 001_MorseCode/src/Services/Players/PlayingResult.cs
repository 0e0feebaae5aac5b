/*
 * Outcome of playing Morse code: completed, canceled or failed.
 */
namespace MorseCode.Services.Players
{
    public enum PlayingResult
    {
        Completed,

        Canceled,

        Failed
    }
}
