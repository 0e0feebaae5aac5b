/*
 * Holds a speed given directly as millisecond durations for dots, dashes and the three kinds of
 * gap, with second values derived by dividing by 1000. It can clamp those durations into a range
 * and flag orderings that make no sense. It can also compare itself field by field with another
 * custom speed and convert itself to the closest words-per-minute StandardMorseSpeed.
 */
namespace MorseCode.Services.Players.SendingSpeed
{
    /// <summary>
    /// Represents the speed to transmit morse code with.
    /// </summary>
    public class CustomMorseSpeed : IMorseSpeed
    {
        /// <summary>
        /// The setters accept any value; nothing checks range or ordering until
        /// ClampValuesToValidInterval or the Inconsistent properties are used.
        /// </summary>
        public int DotDurationInMiliseconds { get; set; }
        public int DashDurationInMiliseconds { get; set; }
        public int SymbolSeparatorMiliSeconds { get; set; }
        public int LettersSeparatorMiliSeconds { get; set; }
        public int WordsSeparatorMiliSeconds { get; set; }
        /// <summary>
        /// Derived on each read, e.g. 80 ms gives 0.08 s; the other Seconds properties work the
        /// same way.
        /// </summary>
        public double DotDurationInSeconds
        {
            get
            {
                return DotDurationInMiliseconds / 1000.0;
            }
        }

        public double DashDurationInSeconds
        {
            get
            {
                return DashDurationInMiliseconds / 1000.0;
            }
        }

        public double SymbolSeparatorSeconds
        {
            get
            {
                return SymbolSeparatorMiliSeconds / 1000.0;
            }
        }

        public double LettersSeparatorSeconds
        {
            get
            {
                return LettersSeparatorMiliSeconds / 1000.0;
            }
        }

        public double WordsSeparatorSeconds
        {
            get
            {
                return WordsSeparatorMiliSeconds / 1000.0;
            }
        }

        public CustomMorseSpeed()
        {
        }

        /// <summary>
        /// Creates the nearest standard morse speed, i.e. the standard speed that is most similar
        /// to the custom speed that this object instance is representing.
        /// </summary>
        public StandardMorseSpeed ToNearestStandardMorseSpeed()
        {
            // Since no length of the signals is specified directly in the standard speed, where the speed is
            // specified by the speed in the words per minute, it means that
            // we can only approximate the dot, dash and all gap lengths. We arrive at these all being
            // in the correct proportions, while the overall speed is approximated.
            double normalWordsPerMinute = MorseSpeedTools.DotSecondsToWordsPerMinute(DotDurationInSeconds);

            // Only the dot duration sets the normal speed; the dash, symbol gap and word gap are
            // not consulted. The Farnsworth speed stays null when the letter gap is exactly three
            // dot units, e.g. a dot of 80 ms with a letter gap of 240 ms.
            double? farnsworthWordsPerMinute = null;
            if (LettersSeparatorMiliSeconds != DotDurationInMiliseconds * MorseTiming.Default.LettersSeparatorUnits)
            {
                // Otherwise the letter gap is split back into its three units, e.g. 300 ms gives a
                // 0.1 s unit, and that unit is converted to words per minute as the Farnsworth
                // speed.
                double unitTimeInLetterGap = LettersSeparatorSeconds / (double)MorseTiming.Default.LettersSeparatorUnits;
                farnsworthWordsPerMinute = MorseSpeedTools.DotSecondsToWordsPerMinute(unitTimeInLetterGap);
            }

            return new StandardMorseSpeed(normalWordsPerMinute, farnsworthWordsPerMinute);
        }

        public override string ToString()
        {
            return $"Custom speed: Dot={DotDurationInMiliseconds}ms, Dash={DashDurationInMiliseconds}ms, " +
                $"SymbolSeparator={SymbolSeparatorMiliSeconds}ms, LettersSeparator={LettersSeparatorMiliSeconds}ms, " +
                $"WordsSeparator={WordsSeparatorMiliSeconds}ms";
        }

        public bool IsEqualTo(IMorseSpeed speed)
        {
            if (speed == this)
            {
                return true;
            }

            // A speed of any other type is never equal, even if its millisecond values match.
            if (!(speed is CustomMorseSpeed))
            {
                return false;
            }

            return DotDurationInMiliseconds == speed.DotDurationInMiliseconds &&
                DashDurationInMiliseconds == speed.DashDurationInMiliseconds &&
                SymbolSeparatorMiliSeconds == speed.SymbolSeparatorMiliSeconds &&
                LettersSeparatorMiliSeconds == speed.LettersSeparatorMiliSeconds &&
                WordsSeparatorMiliSeconds == speed.WordsSeparatorMiliSeconds;
        }

        public void ClampValuesToValidInterval()
        {
            // Defaults: 30 to 1000 ms for dots and dashes, 30 to 2500 ms for gaps.
            ClampValuesToValidInterval(30, 1000, 30, 2500);
        }

        public void ClampValuesToValidInterval(int minMilisecondsDotsDashes, int maxMilisecondsDotsDashes, int minMilisecondsGaps, int maxMilisecondsGaps)
        {
            // Each value is clamped on its own, so ordering is not restored. A dot of 1200 ms and
            // a dash of 1500 ms both become 1000 ms, which
            // DotAndDashCustomSpeedValueIsInconsistent then reports.
            DotDurationInMiliseconds = NumericExtensions.Clamp(DotDurationInMiliseconds, minMilisecondsDotsDashes, maxMilisecondsDotsDashes);
            DashDurationInMiliseconds = NumericExtensions.Clamp(DashDurationInMiliseconds, minMilisecondsDotsDashes, maxMilisecondsDotsDashes);
            SymbolSeparatorMiliSeconds = NumericExtensions.Clamp(SymbolSeparatorMiliSeconds, minMilisecondsGaps, maxMilisecondsGaps);
            LettersSeparatorMiliSeconds = NumericExtensions.Clamp(LettersSeparatorMiliSeconds, minMilisecondsGaps, maxMilisecondsGaps);
            WordsSeparatorMiliSeconds = NumericExtensions.Clamp(WordsSeparatorMiliSeconds, minMilisecondsGaps, maxMilisecondsGaps);
        }

        public bool DotAndDashCustomSpeedValueIsInconsistent
        {
            get
            {
                // True when a dot is not strictly shorter than a dash, equal values included.
                return DotDurationInMiliseconds >= DashDurationInMiliseconds;
            }
        }

        public bool GapsCustomSpeedValueIsInconsistent
        {
            get
            {
                // Gaps must strictly grow from symbol to letter to word; any tie or reversal makes
                // this true.
                return SymbolSeparatorMiliSeconds >= LettersSeparatorMiliSeconds ||
                    LettersSeparatorMiliSeconds >= WordsSeparatorMiliSeconds;
            }
        }
    }
}
