/*
 * Feeds a WAV file to a writer piece by piece. The first call returns the header, each later call
 * returns the next run of samples, and BytesWritten is compared against the full file size to
 * signal the end. Between blocks it reports progress, waits while paused, and returns null once
 * cancellation is requested. Callers loop on GetNextBlockAndReportProgressAsync until
 * HasReachedEnd, then call ProgressFinishedAsync. SkipWavHeader and SetMaxBlockSizeInBytes only
 * affect blocks requested after they are called.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MorseCode.Resources;
using MorseCode.Services;

namespace MorseCode.Models.Sounds
{
    public class WavFileContentForWritingProvider : IFileContentForWritingProvider
    {
        public int Size { get; private set; }
        public int BytesWritten { get; private set; }
        public bool HasReachedEnd => BytesWritten >= Size;

        private WavSoundFile wav;

        private CancellationToken cancellationToken;
        private Pausable pausable;
        private IProgress<int> progress;

        private int minPercents = 0;
        private int maxPercents = 100;

        private int blocksSizeInSamples;

        private int samplesCount;

        private bool hasHeaderBeenWritten = false;

        private int sampleIndex = 0;

        public int SamplesPerSecond => wav.Sound.SamplesPerSecond;

        public int MinPercents => minPercents;
        public int MaxPercents => maxPercents;

        public WavFileContentForWritingProvider(WavSoundFile wav, CancellationToken cancellationToken, 
            Pausable pausable, IProgress<int> progress, int blocksSizeInSamples = 44100)
        {
            this.wav = wav;
            this.cancellationToken = cancellationToken;
            this.pausable = pausable;
            this.progress = progress;

            this.blocksSizeInSamples = blocksSizeInSamples;

            this.Size = wav.FileSizeInBytes;
            this.samplesCount = wav.Sound.SamplesCount;
        }

        public async Task<byte[]> GetNextBlockAndReportProgressAsync()
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            byte[] buffer;

            if (!hasHeaderBeenWritten)
            {
                buffer = wav.HeaderAsByteArray();
                hasHeaderBeenWritten = true;
            }
            else
            {
                int currentBlockSizeInSamples = blocksSizeInSamples;

                // The last block is clipped to what remains: 100000 samples in blocks of 44100
                // give 44100, 44100 and 11800.
                if (sampleIndex + currentBlockSizeInSamples > samplesCount)
                {
                    currentBlockSizeInSamples = samplesCount - sampleIndex;
                }

                buffer = wav.Sound.GetSamplesAsByteArray(sampleIndex, currentBlockSizeInSamples);

                sampleIndex += currentBlockSizeInSamples;
            }

            BytesWritten += buffer.Length;

            if (!(progress is null))
            {
                // The header call reports 0, since no samples have been taken yet; halfway through
                // 44100 samples gives 50.
                int newValueInPercents = (int)Math.Round(100 * ((double)sampleIndex / (double)samplesCount));
                newValueInPercents = TransposePercents(newValueInPercents);

                progress?.Report(newValueInPercents);
            }

            if (!(pausable is null))
            {
                // Waiting happens after the block is produced but before it is returned, so a
                // paused operation holds back the current block.
                await pausable.WaitIfPausedAsync().ConfigureAwait(false);
            }

            return buffer;
        }

        public Task ProgressFinishedAsync()
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Task.CompletedTask;
            }

            if (!(progress is null))
            {
                int newValueInPercents = MaxPercents;
                progress?.Report(newValueInPercents);
            }

            return Task.CompletedTask;
        }

        public void SkipWavHeader()
        {
            hasHeaderBeenWritten = true;
            // The header's bytes are still counted, so BytesWritten reaches Size and HasReachedEnd
            // works without the header.
            BytesWritten += wav.HeaderLenghtInBytes;
        }

        public void SetMaxBlockSizeInBytes(int maxSizeInBytes)
        {
            // Two bytes per 16-bit sample, so 4096 bytes gives 2048 samples.
            blocksSizeInSamples = maxSizeInBytes / 2;
        }

        public double CurrentPositionInMicroSeconds
        {
            get
            {
                // Uses long integer math over all bytes written, header included: 88244 bytes give
                // 44122 samples, which is 1000498 microseconds at 44100.
                return 1000000L * (BytesWritten / 2) / this.SamplesPerSecond;
            }
        }

        #region Progress

        private int TransposePercents(int percents)
        {
            // Maps 0..100 into MinPercents..MaxPercents; with the fixed 0 and 100 used here, the
            // value comes back unchanged.
            double depth = (MaxPercents - MinPercents) / 100.0;
            return MinPercents + (int)(depth * percents);
        }

        #endregion
    }
}
