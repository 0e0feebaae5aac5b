using System;

using MorseCode.Models.Sounds;


[assembly: Xamarin.Forms.Dependency(typeof(MorseCode.Droid.PlatformServices.AudioCompressorSupportedFormats))]

namespace MorseCode.Droid.PlatformServices
{
    public class AudioCompressorSupportedFormats : IAudioCompressorSupportedFormats
    {
        public bool IsSupported(AudioCompressorFormat format)
        {
            return format == AudioCompressorFormat.M4A;
        }


        public long EstimateFileSize(AudioCompressorFormat format, TimeSpan duration)
        {
            if (format == AudioCompressorFormat.M4A)
            {
                // The estimate is whole seconds times 8450 bytes, so fractions are dropped; for
                // example, 1.58 s counts as 1 s, giving 8450 bytes.
                return (int)duration.TotalSeconds * 8450;
                //Example 41 seconds compressed to 361 kB, so 41 * 8450 = 346 450 -> the estimation is a bit less than the real size
                //Example 1.58 second compressed to 14 kB
            }

            // Only M4A has an estimate, matching IsSupported.
            throw new ApplicationException("Unknown audio format");
        }
    }
}
