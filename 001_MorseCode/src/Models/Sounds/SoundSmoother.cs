/*
 * Computes a linear fade-in or fade-out gain for one sample from its position.
 */
namespace MorseCode.Models.Sounds
{
    public static class SoundSmoother
    {
        public static double Smooth(double originalSoundSample, int sampleIndex, int samplesCount,
            int startSmoothingFramesCount, int endSmoothingFramesCount)
        {
            // Inside the fade-in, the factor is sampleIndex divided by the count: with 4 frames,
            // indices 0 to 3 get 0, 0.25, 0.5 and 0.75.
            if (startSmoothingFramesCount > 0 && sampleIndex < startSmoothingFramesCount)
            {
                double levelMultiplicator = 1 / ((double)startSmoothingFramesCount / (double)sampleIndex);
                return originalSoundSample * levelMultiplicator;
            }

            // Counted so the last sample has distance 1. With 4 end frames, the last three samples
            // get 0.75, 0.5 and 0.25; where ranges overlap, the fade-in wins.
            int indexFromEnd = samplesCount - sampleIndex;

            if (endSmoothingFramesCount > 0 && indexFromEnd < endSmoothingFramesCount)
            {
                double levelMultiplicator = 1 / ((double)endSmoothingFramesCount / (double)indexFromEnd);
                return originalSoundSample * levelMultiplicator;
            }

            return originalSoundSample;
        }
    }
}
