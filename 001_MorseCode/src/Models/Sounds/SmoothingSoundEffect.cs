/*
 * Wraps a sound and scales its samples by linear fade-in and fade-out ramps over the first and
 * last given numbers of samples. It reports the same duration, rate and count as the wrapped
 * sound.
 */
namespace MorseCode.Models.Sounds
{
    /// <summary>
    /// applies the smoothing effect
    /// </summary>
    public class SmoothingSoundEffect : SoundEffect
    {
        public int StartSmoothingFramesCount { get; set; }
        public int EndSmoothingFramesCount { get; set; }

        public SmoothingSoundEffect(Sound originalSound, int startSmoothingFramesCount = 0,
            int endSmoothingFramesCount = 0)
        {
            this.OriginalSound = originalSound;
            this.DurationInSeconds = OriginalSound.DurationInSeconds;
            this.SamplesPerSecond = OriginalSound.SamplesPerSecond;
            this.SamplesCount = OriginalSound.SamplesCount;

            this.StartSmoothingFramesCount = startSmoothingFramesCount;
            this.EndSmoothingFramesCount = endSmoothingFramesCount;
        }

        public override double GetSampleAsDouble(int number)
        {
            double originalSample = OriginalSound.GetSampleAsDouble(number);

            // With both counts at zero, the original sample passes through untouched and the
            // smoother is skipped.
            if (StartSmoothingFramesCount == 0 && EndSmoothingFramesCount == 0)
            {
                return originalSample;
            }

            // The ramp ends are measured against this wrapper's SamplesCount, which was copied
            // from the original at construction.
            return SoundSmoother.Smooth(originalSample, number, SamplesCount, StartSmoothingFramesCount,
                EndSmoothingFramesCount);
        }
    }
}
