namespace MorseCode.Services.Players
{
    /// <summary>
    ///     Asks whether playing should start again once it has finished.
    /// </summary>
    public delegate bool GetLoopingEnabledWhenPlayingFinished();
}
