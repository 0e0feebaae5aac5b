/*
 * Produces a continuous sine wave one sample at a time and keeps the phase between calls, so
 * consecutive calls continue the wave without restarting. Volume in percent scales the amplitude.
 */
using System;

namespace MorseCode.Models.Sounds
{
    /// <summary>
    /// Base of the Sound idea with real-time nature behavior
    /// </summary>
    public class ToneGenerator
    {
        public int Frequency { get; set; } = 880;
        public int SamplesPerSecond { get; set; } = 44100;

        /// <summary>
        /// From 0 to 100
        /// </summary>
        public double Volume
        {
            get => volume;
            set
            {
                // Amplitude is recomputed only when the volume actually changes; the starting
                // volume of 100 already matches the starting amplitude of 1.
                if (volume != value)
                {
                    volume = value;
                    InvalidateAmplitude();
                }
            }
        }

        public double volume = 100;

        double theta = 0;
        double sampleIncrement = 0;
        double amplitude = 1;

        public ToneGenerator(int frequency, double volume, int samplesPerSecond)
        {
            this.Frequency = frequency;
            this.Volume = volume;
            this.SamplesPerSecond = samplesPerSecond;

            // The phase step per sample is computed once here, so setting Frequency or
            // SamplesPerSecond later does not change the generated pitch.
            sampleIncrement = this.Frequency * (2 * Math.PI) / SamplesPerSecond;
        }

        /// <returns>The value of wave function in the current moment of time</returns>
        public double GetNextSampleAsDouble()
        {
            var value = amplitude * Math.Sin(theta);
            theta += sampleIncrement;
            return value;
        }

        public float GetNextSampleAsFloat() => (float)GetNextSampleAsDouble();

        private void InvalidateAmplitude()
        {
            // Converts percent to a ratio: volume 50 gives amplitude 0.5.
            amplitude = Volume / 100;

            if (amplitude < 0)
            {
                amplitude = 0;
            }

            if (amplitude > 100)
            {
                amplitude = 100;
            }
        }
    }
}
