/*
 * A sound whose every sample is zero. Its sample count is the duration times the rate, truncated;
 * for example, 0.5 s at 44100 gives 22050.
 */
namespace MorseCode.Models.Sounds
{
    /// <summary>
    /// just empty space
    /// </summary>
    public class Silence : Sound
    {
        public Silence(double durationInSeconds, int samplesPerSecond = 44100)
        {
            this.DurationInSeconds = durationInSeconds;
            this.SamplesPerSecond = samplesPerSecond;

            RecalculateSamplesCount();
        }

        public override short GetSample(int number)
        {
            return 0;
        }

        public override double GetSampleAsDouble(int number)
        {
            return 0;
        }
    }
}
