/*
 * A sound of random samples scaled by NoiseVolume. Each call draws the next value from its Random
 * and ignores the index, so samples are not repeatable, and a shared Random ties the values to
 * call order across sounds.
 */
using System;

namespace MorseCode.Models.Sounds
{
    /// <summary>
    /// Sound represents white noise. Each sample has the random value.
    /// </summary>
    public class WhiteNoise : Sound
    {
        public double NoiseVolume { get; protected set; }
        private Random rand;

        public WhiteNoise(double durationInSeconds, double noiseVolume, Random random = null,
            int samplesPerSecond = 44100)
        {
            if (random is { })
            {
                this.rand = random;
            }
            else
            {
                this.rand = new Random();
            }

            DurationInSeconds = durationInSeconds;
            NoiseVolume = noiseVolume;
            SamplesPerSecond = samplesPerSecond;

            RecalculateSamplesCount();
        }

        public override double GetSampleAsDouble(int number)
        {
            // With a volume below 0.00001 in magnitude, every sample is 0.
            return WhiteNoiseGenerator.GetNextSampleAsDouble(rand, NoiseVolume);
        }
    }
}
