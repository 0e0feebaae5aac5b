namespace MorseCode.Services.Players.SendingSpeed
{
    /// <summary>
    ///     Encapsulates and makes it easy to work with times which Morse code has certain symbols lasting.
    /// </summary>
    public interface IMorseSpeed
    {
        /// <summary>
        /// Second values feed sound generation; millisecond values below are used for delays.
        /// </summary>
        double DotDurationInSeconds { get; }

        double DashDurationInSeconds { get; }

        double SymbolSeparatorSeconds { get; }

        double LettersSeparatorSeconds { get; }

        double WordsSeparatorSeconds { get; }

        /// <summary>
        ///     Integer in milliseconds might be necessary for speed, timing issues, Android Thread.Sleep wants it, etc.
        /// </summary>
        int DotDurationInMiliseconds { get; }

        /// <summary>
        /// Integer milliseconds for delay APIs that need whole numbers.
        /// </summary>
        int DashDurationInMiliseconds { get; }

        int SymbolSeparatorMiliSeconds { get; }

        int LettersSeparatorMiliSeconds { get; }

        int WordsSeparatorMiliSeconds { get; }

        /// <summary>
        /// Compares all durations, not just the reference.
        /// </summary>
        bool IsEqualTo(IMorseSpeed speed);

        /// <summary>
        /// Call after loading or editing values so that out-of-range durations are corrected.
        /// </summary>
        void ClampValuesToValidInterval();
    }
}
