/*
 * Produces uniform random noise samples, either from a stored amount and Random or through the
 * static method shared by the noise sounds.
 */
using System;

namespace MorseCode.Models.Sounds
{
    public class WhiteNoiseGenerator
    {
        public double NoiseAmount { get; set; }

        public int SamplesPerSecond
        {
            set
            {
                this.samplesPerSecond = value;
            }
        }

        private int samplesPerSecond = 44100;
        private Random rand;

        public WhiteNoiseGenerator(double noiseAmount, int samplesPerSecond, Random random = null)
        {
            NoiseAmount = noiseAmount;
            SamplesPerSecond = samplesPerSecond;

            if (random == null)
            {
                this.rand = new Random();
            }
            else
            {
                this.rand = random;
            }
        }

        public double GetNextSampleAsDouble()
        {
            return GetNextSampleAsDouble(rand, NoiseAmount);
        }

        public static double GetNextSampleAsDouble(Random rand, double noiseVolume)
        {
            // Near-zero volumes return 0 without drawing a random number, which leaves a shared
            // Random's sequence untouched.
            if (Math.Abs(noiseVolume) < 0.00001)
            {
                return 0;
            }

            // Uniform in [-0.5, 0.5) times the volume: volume 0.4 spans -0.2 to 0.2. Results
            // exceed the -1..1 range only once the volume passes 2; volume 3 with a draw of 0.9
            // gives 1.2, which returns 1.
            double result = (rand.NextDouble() - 0.5) * noiseVolume;

            if (result < -1)
            {
                return 0;
            }

            if (result > 1)
            {
                return 1;
            }

            return result;
        }

        public float GetNextSampleAsFloat() => (float)GetNextSampleAsDouble();
    }
}
