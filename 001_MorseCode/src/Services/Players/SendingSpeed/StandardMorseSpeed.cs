/*
 * Represents a speed as words per minute, optionally with a separate Farnsworth speed for the
 * letter and word gaps. It turns that speed into concrete durations on construction and again
 * after clamping. Durations are stored in seconds: MorseSpeedTools derives a dot time from the
 * speed, which is then multiplied by the unit counts of a MorseTiming. The millisecond views
 * truncate these durations. The speed can be copied into a CustomMorseSpeed with those truncated
 * milliseconds, and compared with other standard speeds by its two speed values.
 */
namespace MorseCode.Services.Players.SendingSpeed
{
    /// <summary>
    /// Represents the speed to transmit morse code with, expressed as words per minute (the
    /// most typical metric for morse code with experienced operators).
    /// </summary>
    public class StandardMorseSpeed : IMorseSpeed
    {
        /// <summary>
        /// The sending speed in words per minute.
        /// </summary>
        public double WordsPerMinute { get; private set; }

        /// <summary>
        /// Calculates the spacing between the characters as if the characters were sent at
        /// this speed while the morse code symbols themselves are sent at the normal WordsPerMinute.
        /// This is the Farnsworth timing and can be considerably higher than the normal WordsPerMinute.
        /// </summary>
        public double? FarnsworthWordsPerMinute { get; private set; }

        /// <summary>
        /// These five values are stored, not derived, and change only when SetDurationsFromSpeed
        /// runs.
        /// </summary>
        public double DotDurationInSeconds { get; private set; }

        public double DashDurationInSeconds { get; private set; }

        public double SymbolSeparatorSeconds { get; private set; }

        public double LettersSeparatorSeconds { get; private set; }

        public double WordsSeparatorSeconds { get; private set; }

        public int DotDurationInMiliseconds
        {
            get
            {
                // The cast truncates, e.g. 0.0999 s becomes 99 ms, not 100 ms; the other
                // millisecond properties do the same.
                return (int)(DotDurationInSeconds * 1000.0);
            }
        }

        public int DashDurationInMiliseconds
        {
            get
            {
                return (int)(DashDurationInSeconds * 1000.0);
            }
        }

        public int SymbolSeparatorMiliSeconds
        {
            get
            {
                return (int)(SymbolSeparatorSeconds * 1000.0);
            }
        }

        public int LettersSeparatorMiliSeconds
        {
            get
            {
                return (int)(LettersSeparatorSeconds * 1000.0);
            }
        }

        public int WordsSeparatorMiliSeconds
        {
            get
            {
                return (int)(WordsSeparatorSeconds * 1000.0);
            }
        }

        public StandardMorseSpeed(
            double wordsPerMinute,
            double? farnsworthWordsPerMinute = null)
            : this(wordsPerMinute, farnsworthWordsPerMinute, MorseTiming.Default)
        { }

        /// <summary>
        /// Lets a subclass supply its own unit counts instead of MorseTiming.Default.
        /// </summary>
        protected StandardMorseSpeed(
            double wordsPerMinute,
            double? farnsworthWordsPerMinute,
            MorseTiming timing)
        {
            WordsPerMinute = wordsPerMinute;
            FarnsworthWordsPerMinute = farnsworthWordsPerMinute;
            SetDurationsFromSpeed(wordsPerMinute, farnsworthWordsPerMinute, timing);
        }

        private void SetDurationsFromSpeed(
            double wordsPerMinute,
            double? farnsworthWordsPerMinute,
            MorseTiming timing)
        {
            double dotSeconds = MorseSpeedTools.WordsPerMinuteToDotSeconds(wordsPerMinute);
            // Without a Farnsworth speed the gap unit equals the dot time, so all five durations
            // follow the normal speed.
            double unitTimeInLettersGap = farnsworthWordsPerMinute.HasValue
                ? MorseSpeedTools.WordsPerMinuteToDotSeconds(farnsworthWordsPerMinute.Value) : dotSeconds;

            // Dots, dashes and symbol gaps always use the normal dot time, while letter and word
            // gaps use the gap unit. With a Farnsworth speed set, only the spacing between letters
            // and between words changes.
            DotDurationInSeconds = dotSeconds * timing.DotDurationUnits;
            DashDurationInSeconds = dotSeconds * timing.DashDurationUnits;
            SymbolSeparatorSeconds = dotSeconds * timing.SymbolSeparatorUnits;
            LettersSeparatorSeconds = unitTimeInLettersGap * timing.LettersSeparatorUnits;
            WordsSeparatorSeconds = unitTimeInLettersGap * timing.WordsSeparatorUnits;
        }
        public CustomMorseSpeed ToCustomMorseSpeed()
        {
            // Copies the truncated millisecond values rather than the words-per-minute speeds.
            return new CustomMorseSpeed()
            {
                DotDurationInMiliseconds = DotDurationInMiliseconds,
                DashDurationInMiliseconds = DashDurationInMiliseconds,
                SymbolSeparatorMiliSeconds = SymbolSeparatorMiliSeconds,
                LettersSeparatorMiliSeconds = LettersSeparatorMiliSeconds,
                WordsSeparatorMiliSeconds = WordsSeparatorMiliSeconds
            };
        }

        public static StandardMorseSpeed Default
        {
            get
            {
                // 15 words per minute with no Farnsworth speed.
                return new StandardMorseSpeed(15);
            }
        }

        public override string ToString()
        {
            string farnsworthString = FarnsworthWordsPerMinute.HasValue
                ? $", Farnsworth speed: {FarnsworthWordsPerMinute} wpm"
                : string.Empty;

            return $"{WordsPerMinute} wpm{farnsworthString}";
        }

        public bool IsEqualTo(IMorseSpeed speed)
        {
            if (speed == this)
            {
                return true;
            }

            if (speed is StandardMorseSpeed standardMorseSpeed)
            {
                // Compares the raw double values exactly; two null Farnsworth speeds count as
                // equal, a null and a value do not.
                return WordsPerMinute == standardMorseSpeed.WordsPerMinute &&
                    FarnsworthWordsPerMinute == standardMorseSpeed.FarnsworthWordsPerMinute;
            }

            return false;
        }

        public void ClampValuesToValidInterval()
        {
            // Defaults: 4 to 30 wpm for the normal speed and 1 to 30 for the Farnsworth speed.
            ClampValuesToValidInterval(4, 30, 1, 30);
        }

        public void ClampValuesToValidInterval(double minWordsPerMinute, double maxWordsPerMinute, double minFarnsworth, double maxFarnsworth)
        {
            WordsPerMinute = NumericExtensions.Clamp(WordsPerMinute, minWordsPerMinute, maxWordsPerMinute);
            // A missing Farnsworth speed stays null rather than being clamped into range.
            if (FarnsworthWordsPerMinute != null)
            {
                FarnsworthWordsPerMinute = NumericExtensions.Clamp(FarnsworthWordsPerMinute.Value, minFarnsworth, maxFarnsworth);
            }


            // The stored durations must be recomputed after clamping; this uses
            // MorseTiming.Default whatever timing the constructor was given.
            SetDurationsFromSpeed(WordsPerMinute, FarnsworthWordsPerMinute, MorseTiming.Default);
        }
    }
}
