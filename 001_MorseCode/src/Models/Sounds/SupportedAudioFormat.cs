/*
 * Describes the audio formats offered for saving. Each entry pairs a display name with a file
 * extension, a saver type and an optional compressor format.
 */
using System.Collections.Generic;
using MorseCode.Resources;
using MorseCode.Services;

namespace MorseCode.Models.Sounds
{
    public class SupportedAudioFormat
    {
        public string Name { get; set; }
        /// <summary>
        /// Builds a new list on every access, so callers may modify it without affecting each
        /// other. The WAV entry has no compressor format, while the M4A entry has one.
        /// </summary>
        public static List<SupportedAudioFormat> All => new List<SupportedAudioFormat>
        {
            new SupportedAudioFormat
            {
                Name = Strings.AudioFileFormatWav,
                FileExtension = "wav",
                FileSaverType = BinaryFileType.Wav,
                AudioCompressorFormat = null,
            },
            new SupportedAudioFormat
            {
                Name = "MP4 audio (M4A)",
                FileExtension = "m4a",
                FileSaverType = BinaryFileType.WavCompressAsMp4,
                AudioCompressorFormat = MorseCode.Models.Sounds.AudioCompressorFormat.M4A,
            },
        };

        /// <summary>
        /// String conversion yields the display name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        public string FileExtension { set => this.fileExtension = value; }
        private string fileExtension;

        public BinaryFileType FileSaverType { get; set; }

        public AudioCompressorFormat? AudioCompressorFormat { get; set; }
    }
}
