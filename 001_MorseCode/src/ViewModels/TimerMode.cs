/*
 * Timer setting for learning answers: off, or one of two on modes.
 */
namespace MorseCode.ViewModels
{
    public enum TimerMode
    {
        Off,

        OnButLetMeAnswer,

        OnDisplayNextQuestion
    }
}
