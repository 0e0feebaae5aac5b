/*
 * Base for all sounds. Subclasses supply a double sample for an index, and the base turns it into
 * 16-bit signed values and little-endian mono byte arrays of two bytes per sample, with ±1 mapping
 * to the full range.
 */
namespace MorseCode.Models.Sounds
{
    public abstract class Sound
    {
        public double DurationInSeconds { get; protected set; }
        public int SamplesPerSecond { get; protected set; } = 44100;
        public int SamplesCount { get; protected set; }
        public int LengthInBytes => SamplesCount * 2;

        public abstract double GetSampleAsDouble(int number);

        public virtual short GetSample(int number)
        {
            double sampleAsDouble = GetSampleAsDouble(number);
            // Scales by 32767 and truncates toward zero, so 1 gives 32767, -1 gives -32767 and 0.5
            // gives 16383.
            short sampleAsShort = (short)(short.MaxValue * sampleAsDouble);

            return sampleAsShort;
        }

        public virtual byte[] GetSamplesAsByteArray()
        {
            var result = new byte[LengthInBytes];

            for (int i = 0; i < SamplesCount; i++)
            {
                var sampleAsShort = GetSample(i);
                // Low byte first, then high byte: -1 becomes 0x8001, written as 0x01 then 0x80.
                result[i * 2] = (byte)(sampleAsShort & 0xFF);
                result[i * 2 + 1] = (byte)(sampleAsShort >> 8);
            }

            return result;
        }

        public virtual byte[] GetSamplesAsByteArray(int sampleStart, int samplesLength)
        {
            var result = new byte[samplesLength * 2];

            for (int i = 0; i < samplesLength; i++)
            {
                int sampleIndex = sampleStart + i;
                var sampleAsShort = GetSample(sampleIndex);
                result[i * 2] = (byte)(sampleAsShort & 0xFF);
                result[i * 2 + 1] = (byte)(sampleAsShort >> 8);
            }

            return result;
        }

        protected virtual void RecalculateSamplesCount()
        {
            // Truncates; for example, 0.05 s at 44100 gives 2205 samples.
            SamplesCount = (int)(DurationInSeconds * SamplesPerSecond);
        }
    }
}
