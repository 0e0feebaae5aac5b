/*
 * Gives the length of each signal and gap in dot units: dot 1, dash 3, symbol gap 1, letter gap 3,
 * word gap 7.
 */
namespace MorseCode.Services.Players.SendingSpeed
{
    /// <summary>
    /// Encapsulates the relative timing of different lengths of morse code signals.
    /// </summary>
    public class MorseTiming
    {
        public int DotDurationUnits
        {
            get
            {
                return dotDurationUnits;
            }
        }

        public int DashDurationUnits
        {
            get
            {
                return dashDurationUnits;
            }
        }

        public int SymbolSeparatorUnits
        {
            get
            {
                return symbolSeparatorUnits;
            }
        }

        public int LettersSeparatorUnits
        {
            get
            {
                return lettersSeparatorUnits;
            }
        }

        public int WordsSeparatorUnits
        {
            get
            {
                return wordsSeparatorUnits;
            }
        }

        /// <summary>
        /// Returns a new instance on each read; the unit fields have no setters, so every instance
        /// carries the same units.
        /// </summary>
        public static MorseTiming Default
        {
            get
            {
                return new MorseTiming();
            }
        }

#pragma warning disable RECS0092 // Convert field to readonly
        /// <summary>
        /// These initial values are the only ones the unit fields are ever given here, and the
        /// getters above expose them unchanged.
        /// </summary>
        private int dotDurationUnits = 1;
        private int dashDurationUnits = 3;
        private int symbolSeparatorUnits = 1;
        private int lettersSeparatorUnits = 3;
        private int wordsSeparatorUnits = 7;
#pragma warning restore RECS0092 // Convert field to readonly
    }
}
