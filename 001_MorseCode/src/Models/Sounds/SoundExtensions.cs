/*
 * Fluent helpers that wrap a sound in a noise or smoothing effect.
 */
using System;

namespace MorseCode.Models.Sounds
{
    public static class SoundExtensions
    {
        public static Sound WithAddedNoise(this Sound originalSound, double noiseAmount, Random random = null)
        {
            // Zero or negative noise returns the same instance unwrapped, which avoids a random
            // draw per sample.
            if (noiseAmount > 0)
            {
                return new AddedNoiseSoundEffect(originalSound, noiseAmount, random);
            }

            return originalSound;
        }

        /// <summary>
        /// Unlike WithAddedNoise, the smoothing helpers always wrap, even for a count of zero.
        /// </summary>
        public static SoundEffect WithSmoothedStart(this Sound originalSound, int smoothingFramesCount)
        {
            return new SmoothingSoundEffect(originalSound, startSmoothingFramesCount: smoothingFramesCount);
        }

        public static SoundEffect WithSmoothedEnd(this Sound originalSound, int smoothingFramesCount)
        {
            return new SmoothingSoundEffect(originalSound, endSmoothingFramesCount: smoothingFramesCount);
        }
    }
}
