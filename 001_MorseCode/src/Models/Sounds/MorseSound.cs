/*
 * Turns a list of Morse symbols into one continuous sound. It builds a few reusable component
 * sounds (dot tone, dash tone, three kinds of gap, and an optional lead-in and tail) and places
 * references to them, in playing order, in the Sounds list. The total length is the sum of the
 * parts, and every sample or byte range is served by locating the part that holds it and
 * delegating to it. The same component instance appears many times in the list, so rendering
 * caches each instance's bytes and copies them instead of recomputing them.
 */
using System;
using System.Collections.Generic;
using MorseCode.Services;
using MorseCode.Services.Players.SendingSpeed;
using Xamarin.Forms;

namespace MorseCode.Models.Sounds
{
    /// <summary>
    /// Sound of morse
    /// </summary>
    public class MorseSound : Sound
    {
        public List<MorseSymbol> Content { get; protected set; }
        protected IMorseSpeed Speed { set => this.speed = value; }
        public double InitialSpaceSeconds { get; protected set; }
        public double FinalSpaceSeconds { get; protected set; }
        protected double Freqency { set => this.freqency = value; }
        protected double VolumePercentage { set => this.volumePercentage = value; }
        public double NoiseVolume { get; protected set; }
        public List<Sound> Sounds { get; protected set; }

        private IMorseSpeed speed;
        private double freqency;
        private double volumePercentage;
        private Sound dotSound;
        private Sound dashSound;
        private Sound spaceBetweenSymbolsSound;
        private Sound spaceBetweenLettersSound;
        private Sound spaceBetweenWordsSound;
        private Sound initialSpaceSound;
        private Sound finalSpaceSound;

        /// <summary>
        /// Builds all components first, then the ordered Sounds list, then the totals. GetSounds
        /// reads the component fields and UpdateTotalLength reads Sounds, so this order must be
        /// kept.
        /// </summary>
        public MorseSound(List<MorseSymbol> content, IMorseSpeed speed, double freqency = 440,
            double volumePercentage = 100, double noiseVolume = 0, double initialSpaceSeconds = 0.08,
            double finalSpaceSeconds = 0.08, int samplesPerSecond = 44100)
        {
            this.Content = content;
            this.Speed = speed;
            this.Freqency = freqency;
            this.VolumePercentage = volumePercentage;
            this.NoiseVolume = noiseVolume;
            this.SamplesPerSecond = samplesPerSecond;
            this.InitialSpaceSeconds = initialSpaceSeconds;
            this.FinalSpaceSeconds = finalSpaceSeconds;

            // Dot and dash share one ramp length, derived from the dot, so that short dots still
            // get a ramp that fits inside them.
            int smoothingFramesCount = GetSmoothingFramesCount(speed.DotDurationInSeconds, samplesPerSecond);

            var random = new Random();

            // WithAddedNoise returns the bare tone when the noise volume is zero or less, so tones
            // are wrapped only when noise is requested.
            dotSound = new Tone(speed.DotDurationInSeconds, freqency, volumePercentage, samplesPerSecond,
                smoothingFramesCount).WithAddedNoise(NoiseVolume, random);
            dashSound = new Tone(speed.DashDurationInSeconds, freqency, volumePercentage, samplesPerSecond,
                smoothingFramesCount).WithAddedNoise(NoiseVolume, random);

            // Gaps are white noise at the same volume rather than silence, so background noise
            // continues between tones; at zero volume they produce all-zero samples.
            spaceBetweenSymbolsSound = new WhiteNoise(speed.SymbolSeparatorSeconds, noiseVolume, random, samplesPerSecond);
            spaceBetweenLettersSound = new WhiteNoise(speed.LettersSeparatorSeconds, noiseVolume, random, samplesPerSecond);
            spaceBetweenWordsSound = new WhiteNoise(speed.WordsSeparatorSeconds, noiseVolume, random, samplesPerSecond);

            // The lead-in and tail exist only for positive durations and fade their noise in or
            // out over 15 samples. When absent, their fields stay null and GetSounds leaves them
            // out.
            if (InitialSpaceSeconds > 0)
            {
                initialSpaceSound = new WhiteNoise(InitialSpaceSeconds, noiseVolume, random, samplesPerSecond).WithSmoothedStart(15);
            }

            if (FinalSpaceSeconds > 0)
            {
                finalSpaceSound = new WhiteNoise(FinalSpaceSeconds, noiseVolume, random, samplesPerSecond).WithSmoothedEnd(15);
            }

            this.Sounds = GetSounds();

            UpdateTotalLength();
        }

        /// <summary>
        /// Renders the whole sound into one buffer sized by the summed length. Bytes for each
        /// distinct component instance are computed once and reused, so every occurrence of the
        /// dot, for example, carries identical noise within one render.
        /// </summary>
        public override byte[] GetSamplesAsByteArray()
        {
            byte[] result = new byte[LengthInBytes];
            var soundsSamples = new Dictionary<Sound, byte[]>();

            int resultIndex = 0;
            foreach (var sound in Sounds)
            {
                byte[] currentSoundResult;
                if (soundsSamples.ContainsKey(sound))
                {
                    currentSoundResult = soundsSamples[sound];
                }
                else
                {
                    currentSoundResult = sound.GetSamplesAsByteArray();
                    soundsSamples.Add(sound, currentSoundResult);
                }

                currentSoundResult.CopyTo(result, resultIndex);
                resultIndex += sound.LengthInBytes;
            }

            return result;
        }

        /// <summary>
        /// Returns samplesLength samples starting at sampleStart, in three phases: the tail of the
        /// part containing the start, then whole parts that fit entirely in what remains, then a
        /// prefix of the next part for the rest.
        /// </summary>
        public override byte[] GetSamplesAsByteArray(int sampleStart, int samplesLength)
        {
            int resultLengthInBytes = samplesLength * 2;
            int resultIndex = 0;
            int resultLengthInSamples = 0;
            byte[] result = new byte[resultLengthInBytes];

            FindLocationOfSample(sampleStart, out int soundIndex, out int sampleIndexInSound);

            // A start that falls on a part boundary skips this phase, and the whole-part loop
            // begins at that part.
            if (sampleIndexInSound > 0)
            {
                var firstSound = Sounds[soundIndex];

                int samplesLengOfFirstSound = firstSound.SamplesCount - sampleIndexInSound;

                // If the request ends inside this same part, only that much is taken and the loop
                // below does not run.
                if (samplesLengOfFirstSound > samplesLength)
                {
                    samplesLengOfFirstSound = samplesLength;
                }

                var firstBytes = firstSound.GetSamplesAsByteArray(sampleIndexInSound, samplesLengOfFirstSound);
                firstBytes.CopyTo(result, resultIndex);
                resultIndex += firstBytes.Length;
                resultLengthInSamples += samplesLengOfFirstSound;

                soundIndex++;
                sampleIndexInSound = 0;
            }

            var soundsSamples = new Dictionary<Sound, byte[]>();

            while (resultLengthInSamples < samplesLength)
            {
                var sound = Sounds[soundIndex];

                int samplesLengthToNeed = samplesLength - resultLengthInSamples;

                // Stops at the first part longer than what is still needed; that part is cut by
                // the prefix step below.
                if (sound.SamplesCount > samplesLengthToNeed)
                {
                    break;
                }

                byte[] currentSoundResult;
                if (soundsSamples.ContainsKey(sound))
                {
                    currentSoundResult = soundsSamples[sound];
                }
                else
                {
                    currentSoundResult = sound.GetSamplesAsByteArray();
                    soundsSamples.Add(sound, currentSoundResult);
                }

                currentSoundResult.CopyTo(result, resultIndex);
                resultIndex += currentSoundResult.Length;
                resultLengthInSamples += sound.SamplesCount;

                soundIndex++;
            }

            // Example: with parts of 3528, 2646 and 2646 samples, start 3000 and length 4000, the
            // call takes 528 from the first part, the whole second part (3174 so far), then 826
            // from the third.
            if (resultLengthInSamples < samplesLength)
            {
                int restOfSamplesCountToCopy = samplesLength - resultLengthInSamples;
                var currentSound = Sounds[soundIndex];

                var lastBytes = currentSound.GetSamplesAsByteArray(0, restOfSamplesCountToCopy);

                lastBytes.CopyTo(result, resultIndex);
                resultIndex += lastBytes.Length;
                resultLengthInSamples += restOfSamplesCountToCopy;
            }

            return result;
        }

        /// <summary>
        /// Walks the parts, subtracting each part's sample count until the remainder falls inside
        /// one. For parts of 3528 and 2646 samples, index 5000 gives part 1 at offset 1472. Throws
        /// IndexOutOfRangeException past the last sample.
        /// </summary>
        private void FindLocationOfSample(int sampleIndex, out int soundIndex, out int sampleIndexInSound)
        {
            soundIndex = 0;
            sampleIndexInSound = 0;
            int sampleIndexCounter = sampleIndex;

            foreach (var sound in Sounds)
            {
                if (sampleIndexCounter < sound.SamplesCount)
                {
                    sampleIndexInSound = sampleIndexCounter;
                    return;
                }

                soundIndex++;
                sampleIndexCounter -= sound.SamplesCount;
            }

            throw new IndexOutOfRangeException($"Sample number {sampleIndex} is out of the range" +
                $" 0..{SamplesCount - 1}");
        }

        /// <summary>
        /// Uses the same walk as FindLocationOfSample and hands the single sample to the part that
        /// holds it, so the cost grows with the number of parts before it.
        /// </summary>
        public override double GetSampleAsDouble(int number)
        {
            int sampleIndexCounter = number;

            foreach (var sound in Sounds)
            {
                if (sampleIndexCounter < sound.SamplesCount)
                {
                    return sound.GetSampleAsDouble(sampleIndexCounter);
                }

                sampleIndexCounter -= sound.SamplesCount;
            }

            throw new IndexOutOfRangeException($"Sample number {number} is out of the range" +
                $" 0..{SamplesCount - 1}");
        }

        /// <summary>
        /// Lays out the playing order. A symbol gap is added only when the previous item was a dot
        /// or dash. The separator branches clear that flag first, so a letter or word gap is never
        /// preceded by a symbol gap. Example: Dot, Dash, LetterSeparator, Dot gives dot, symbol
        /// gap, dash, letter gap, dot.
        /// </summary>
        private List<Sound> GetSounds()
        {
            var sounds = new List<Sound>();

            if (initialSpaceSound != null)
            {
                sounds.Add(initialSpaceSound);
            }

            bool lastWasSound = false;

            foreach (var symbol in Content)
            {
                if (symbol == MorseSymbol.LetterSeparator)
                {
                    sounds.Add(spaceBetweenLettersSound);
                    lastWasSound = false;
                }

                if (symbol == MorseSymbol.WordSeparator)
                {
                    sounds.Add(spaceBetweenWordsSound);
                    lastWasSound = false;
                }

                if (lastWasSound)
                {
                    sounds.Add(spaceBetweenSymbolsSound);
                    lastWasSound = false;
                }

                if (symbol == MorseSymbol.Dot)
                {
                    sounds.Add(dotSound);
                    lastWasSound = true;
                }

                if (symbol == MorseSymbol.Dash)
                {
                    sounds.Add(dashSound);
                    lastWasSound = true;
                }
            }

            if (finalSpaceSound != null)
            {
                sounds.Add(finalSpaceSound);
            }

            return sounds;
        }

        /// <summary>
        /// Totals are sums of the parts, so each part's truncated sample count is kept and
        /// LengthInBytes matches the sum of the parts' byte lengths.
        /// </summary>
        private void UpdateTotalLength()
        {
            SamplesCount = 0;
            DurationInSeconds = 0;

            foreach (var sound in Sounds)
            {
                SamplesCount += sound.SamplesCount;
                DurationInSeconds += sound.DurationInSeconds;
            }
        }

        /// <summary>
        /// Ramp length is the smaller of 10 ms and a quarter of the dot, converted to samples with
        /// integer math. A 0.06 s dot gives min(10, 15) = 10 ms, which is 441 samples at 44100; a
        /// 0.02 s dot gives 5 ms, which is 220 samples.
        /// </summary>
        public static int GetSmoothingFramesCount(double dotLengthSeconds, int samplesPerSecond)
        {
            int defaultSmoothingDurationMs = 10;
            int fourthOfDotLengthMs = (int)((dotLengthSeconds * 1000) / 4);

            if (defaultSmoothingDurationMs > fourthOfDotLengthMs)
            {
                defaultSmoothingDurationMs = fourthOfDotLengthMs;
            }

            return (defaultSmoothingDurationMs * samplesPerSecond) / 1000;
        }
    }
}
