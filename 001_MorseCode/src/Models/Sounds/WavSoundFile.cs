/*
 * Pairs a sound with a 44-byte, 16-bit mono PCM WAV header. It either writes header and samples to
 * a file in one go or hands out the header bytes alone for streamed writing. The header's size
 * fields are derived from the sound's sample count and rate.
 */
using System.IO;
using Xamarin.Essentials;

namespace MorseCode.Models.Sounds
{
    public class WavSoundFile
    {
        /// <summary>
        /// Public and mutable; FileSizeInBytes and the streaming provider rely on it staying equal
        /// to the number of bytes WriteWavHeader emits.
        /// </summary>
        public int HeaderLenghtInBytes = 44;
        public Sound Sound { get; private set; }
        public int FileSizeInBytes => HeaderLenghtInBytes + Sound.LengthInBytes;
        public double DurationInSeconds => Sound.DurationInSeconds;

        public WavSoundFile(Sound sound)
        {
            this.Sound = sound;
        }

        /// <summary>
        /// Cancellation is checked both before and after rendering, because all samples are built
        /// in memory first. FileMode.Create overwrites an existing file.
        /// </summary>
        public void SaveAsFile(string fileName, System.Threading.CancellationToken cancellationToken,
            bool includeWavHeader = true)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            byte[] wavSamples = this.Sound.GetSamplesAsByteArray();

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                if (includeWavHeader)
                {
                    byte[] headerAsByteArray = HeaderAsByteArray();
                    fileStream.Write(headerAsByteArray, 0, headerAsByteArray.Length);
                }

                fileStream.Write(wavSamples, 0, wavSamples.Length);
                fileStream.Close();
            }
        }

        public byte[] HeaderAsByteArray()
        {
            byte[] result;

            using (var memoryStream = new MemoryStream(HeaderLenghtInBytes))
            {
                using (BinaryWriter writer = new BinaryWriter(memoryStream))
                {
                    WriteWavHeader(writer);

                    result = memoryStream.ToArray();

                    writer.Close();
                }

                memoryStream.Close();
            }

            return result;
        }

        /// <summary>
        /// Writes 13 little-endian fields totalling 44 bytes.
        /// </summary>
        private void WriteWavHeader(BinaryWriter writer)
        {
            int fileSignatureRIFF = 0x46464952;
            int fileFormatWAVE = 0x45564157;
            int formatChunkSize = 16;
            int dataChunkSize = 8;
            int formatChunkMarker = 0x20746d66; // format chunk marker

            short waveFormatPCM = 0x0001;
            short numberOfChannels = 1; // Monaural, stereo = 0x0002
            short bitsPerSample = 16;
            // Bytes per sample frame: 1 × ((16 + 7) / 8) = 2.
            short blockAlign = (short)(numberOfChannels * ((bitsPerSample + 7) / 8));

            // At 44100 samples per second this is 88200.
            int averageBytesPerSecond = Sound.SamplesPerSecond * blockAlign;
            int riffChunkSize = 4;

            int dataChunkMarker = 0x61746164; // data chunk marker

            int dataLength = Sound.SamplesCount * blockAlign;

            // 4 + 8 + 16 + 8 + dataLength = 36 + dataLength, which is the file size less its first
            // 8 bytes.
            int wavChunkSize = riffChunkSize + dataChunkSize + formatChunkSize + dataChunkSize + dataLength;

            writer.Write(fileSignatureRIFF);
            writer.Write(wavChunkSize);
            writer.Write(fileFormatWAVE);
            writer.Write(formatChunkMarker);
            writer.Write(formatChunkSize);
            writer.Write(waveFormatPCM);
            writer.Write(numberOfChannels);
            writer.Write(Sound.SamplesPerSecond);
            writer.Write(averageBytesPerSecond);
            writer.Write(blockAlign);
            writer.Write(bitsPerSample);
            writer.Write(dataChunkMarker);
            writer.Write(dataLength);
        }
    }
}
