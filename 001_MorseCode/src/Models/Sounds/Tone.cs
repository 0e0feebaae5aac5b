/*
 * A sine tone at a given frequency and volume, with optional equal-length fades at both ends.
 * Samples are computed directly from the index, so any sample can be requested in any order.
 */
using System;

namespace MorseCode.Models.Sounds
{
    public class Tone : Sound
    {
        private readonly double volumeRatio = 1;
        public double Frequency { get; private set; } = 440;
        public int SmoothingFramesCount { get; private set; }

        private double VolumePercentage
        {
            set
            {
                this.volumePercentage = value;
            }
        }

        private double volumePercentage = 100;

        public Tone(double durationInSeconds, double freqency = 440, double volumePercentage = 100,
            int samplesPerSecond = 44100, int smoothingFramesCount = 0)
        {
            DurationInSeconds = durationInSeconds;
            Frequency = freqency;
            VolumePercentage = volumePercentage;
            // Volume is clamped to 0..100 percent and stored as a 0..1 ratio: 150 gives 1, -5
            // gives 0, and 50 gives 0.5.
            volumeRatio = VolumePercentageToVolumeRatio(volumePercentage);
            SamplesPerSecond = samplesPerSecond;
            SmoothingFramesCount = smoothingFramesCount;

            RecalculateSamplesCount();
        }

        private static double VolumePercentageToVolumeRatio(double volumePercentage)
        {
            if (volumePercentage < 0)
            {
                volumePercentage = 0;
            }

            if (volumePercentage > 100)
            {
                volumePercentage = 100;
            }

            return volumePercentage / 100;
        }

        public override double GetSampleAsDouble(int i)
        {
            // Phase is time in seconds times frequency times 2π; at 440 Hz and 44100 samples per
            // second, one cycle spans about 100 samples.
            var value = Math.Sin(i / (double)SamplesPerSecond * Frequency * 2 * Math.PI);

            value = SoundSmoother.Smooth(value, i, SamplesCount, SmoothingFramesCount, SmoothingFramesCount);

            return volumeRatio * value;
        }
    }
}
