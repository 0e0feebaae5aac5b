/*
 * Wraps an existing sound and returns each of its samples with a random white-noise value added.
 * It keeps the original's duration, sample rate and sample count, so it can stand in wherever the
 * original sound is used.
 */
using System;

namespace MorseCode.Models.Sounds
{
    /// <summary>
    /// adds white noise to another sound
    /// </summary>
    public class AddedNoiseSoundEffect : SoundEffect
    {
        public double NoiseVolume { get; protected set; }
        private Random rand;

        public AddedNoiseSoundEffect(Sound originalSound, double noiseVolume, Random random = null)
        {
            if (random is { })
            {
                this.rand = random;
            }
            else
            {
                this.rand = new Random();
            }

            this.NoiseVolume = noiseVolume;
            this.OriginalSound = originalSound;
            this.DurationInSeconds = OriginalSound.DurationInSeconds;
            this.SamplesPerSecond = OriginalSound.SamplesPerSecond;
            this.SamplesCount = OriginalSound.SamplesCount;
        }

        public override double GetSampleAsDouble(int number)
        {
            double originalSample = OriginalSound.GetSampleAsDouble(number);
            // A fresh random value is drawn on every call, so asking twice for the same index
            // yields different samples.
            double noiseSample = WhiteNoiseGenerator.GetNextSampleAsDouble(rand, NoiseVolume);

            // The sum is clamped to the -1..1 range; for example, 0.9 plus 0.3 returns 1.
            double summ = originalSample + noiseSample;
            if (summ < -1)
            {
                return -1;
            }
            else if (summ > 1)
            {
                return 1;
            }

            return summ;
        }
    }
}
