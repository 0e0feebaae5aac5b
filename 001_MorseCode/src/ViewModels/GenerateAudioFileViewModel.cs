/*
 * Turns a Morse message into a WAV sound using the player settings and saves it through a file
 * saver in the chosen format. AnalyzeMessageForSavingAsAudioFile must run first: it builds the
 * sound, sets its duration and size, and makes saving possible. SaveMessageAsAudioFileAsync then
 * writes the file with progress, and ClosingDialogAndReturningBack drops the sound. The Stage
 * value drives every visibility flag of the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using MorseCode.Models.Sounds;
using MorseCode.Services;
using MorseCode.Services.Settings;
using Xamarin.Forms;

namespace MorseCode.ViewModels
{
    /// <summary>
    /// View model of the dialog that saves the Morse message as a WAV file, or as M4A when the
    /// platform can compress it.
    /// </summary>
    public class GenerateAudioFileViewModel : ViewModelBase
    {
        /// <summary>
        /// Stages move from AnalyzingMessage to ReadyForSaving, then to SavingFile, and then to one
        /// of the three end stages.
        /// </summary>
        public enum GenerateAudioStage
        {
            AnalyzingMessage,
            ReadyForSaving,
            SavingFile,
            FileSaved,
            FileSavingCanceled,
            FileSavingEndedWithError,
        }

        private readonly string textInMorse;
        private readonly string name;
        private readonly IApplicationSettings settings;
        private readonly ITextFileSaver textFileSaver;
        private readonly IToast toastService;
        private readonly IAudioCompressorSupportedFormats audioCompressorSupportedFormats;

        /// <summary>
        /// Set by analysis and cleared on closing; while it is null, the size estimate is skipped.
        /// </summary>
        private WavSoundFile wavSoundFile;

        private GenerateAudioStage stage = GenerateAudioStage.AnalyzingMessage;
        private SupportedAudioFormat selectedAudioFormat;
        private string audioFileFileSize;
        private TimeSpan audioFileDuration;
        private int saveMessageAsAudioFileProgress;
        private string error;

        public GenerateAudioFileViewModel(string textInMorse, string name, IApplicationSettings settings, ITextFileSaver textFileSaver, IToast toast)
        {
            this.textInMorse = textInMorse;
            this.name = name;
            this.settings = settings;
            this.textFileSaver = textFileSaver;
            this.toastService = toast;

            // Null when the platform registers no compressor, which leaves only the uncompressed
            // formats.
            audioCompressorSupportedFormats = DependencyService.Get<IAudioCompressorSupportedFormats>();

            // Compressed formats are offered only when the platform compressor supports them.
            SupportedAudioFormats = SupportedAudioFormat.All
                .Where(f => f.AudioCompressorFormat == null
                    || (audioCompressorSupportedFormats != null && audioCompressorSupportedFormats.IsSupported(f.AudioCompressorFormat.Value)))
                .ToList();
            // Taking the first entry needs at least one format that has no compressor format or
            // has a supported one.
            selectedAudioFormat = SupportedAudioFormats[0];
        }

        public GenerateAudioStage Stage
        {
            get => stage;
            // The derived flags are computed from the stage, so each change raises all of them for
            // the bindings.
            private set => SetProperty(ref stage, value, onChanged: () =>
            {
                OnPropertyChanged(nameof(FileDetailsTableShouldBeVisible));
                OnPropertyChanged(nameof(CanStartGeneratingMessageForSavingAsAudioFile));
                OnPropertyChanged(nameof(SavingMessageIntoFileInProgress));
                OnPropertyChanged(nameof(ErrorMessageIsVisible));
            });
        }

        public bool FileDetailsTableShouldBeVisible => Stage == GenerateAudioStage.ReadyForSaving;

        public bool CanStartGeneratingMessageForSavingAsAudioFile => Stage == GenerateAudioStage.ReadyForSaving;

        public bool SavingMessageIntoFileInProgress => Stage == GenerateAudioStage.SavingFile;

        public bool ErrorMessageIsVisible => Stage == GenerateAudioStage.FileSavingEndedWithError;

        public List<SupportedAudioFormat> SupportedAudioFormats { get; }

        public SupportedAudioFormat SelectedAudioFormat
        {
            get => selectedAudioFormat;
            // Choosing another format re-estimates the size; before analysis nothing is shown.
            set => SetProperty(ref selectedAudioFormat, value, onChanged: UpdateAudioFileFileSize);
        }

        public string AudioFileFileSize
        {
            get => audioFileFileSize;
            private set => SetProperty(ref audioFileFileSize, value);
        }

        public TimeSpan AudioFileDuration
        {
            get => audioFileDuration;
            private set => SetProperty(ref audioFileDuration, value);
        }

        public int SaveMessageAsAudioFileProgress
        {
            get => saveMessageAsAudioFileProgress;
            private set => SetProperty(ref saveMessageAsAudioFileProgress, value);
        }

        public string Error
        {
            get => error;
            private set => SetProperty(ref error, value);
        }

        /// <summary>
        /// Builds the sound with the player settings, so the file sounds as the message is played.
        /// </summary>
        public void AnalyzeMessageForSavingAsAudioFile()
        {
            try
            {
                var morseParser = new MorseParser(textInMorse)
                {
                    LettersSeparator = settings.LettersSeparator,
                    WordsSeparator = settings.WordsSeparator,
                };

                var sound = new MorseSound(morseParser.ParseToEnd(), settings.Speed, settings.ToneFrequency,
                    settings.Volume, settings.NoiseAmount, samplesPerSecond: settings.SamplesPerSecond);
                wavSoundFile = new WavSoundFile(sound);

                // The duration is set before the size because compressed sizes are estimated from
                // it.
                AudioFileDuration = TimeSpan.FromSeconds(wavSoundFile.DurationInSeconds);
                UpdateAudioFileFileSize();
                // The stage changes last, so the details appear with size and duration already
                // filled in.
                Stage = GenerateAudioStage.ReadyForSaving;
            }
            catch (Exception ex)
            {
                // On failure the stage stays AnalyzingMessage, so saving can't start, and the
                // toast shows the error.
                Logger.LogError("Analyzing message for saving as audio file failed", ex);
                toastService?.Show(ex.Message, longToast: true);
            }
        }

        public async Task SaveMessageAsAudioFileAsync(CancellationToken cancellationToken)
        {
            SaveMessageAsAudioFileProgress = 0;
            // Progress is reset before the stage shows the progress view, so no old percentage
            // appears.
            Stage = GenerateAudioStage.SavingFile;

            try
            {
                // Progress<int> posts reports to the context it was created on, so the property
                // updates run there.
                var progress = new Progress<int>(percents => SaveMessageAsAudioFileProgress = percents);
                var contentProvider = new WavFileContentForWritingProvider(wavSoundFile, cancellationToken, null, progress);

                await textFileSaver.SaveAsync(contentProvider, SelectedAudioFormat.FileSaverType, cancellationToken, suggestedFileName: name);
                Stage = GenerateAudioStage.FileSaved;
            }
            catch (OperationCanceledException)
            {
                // TaskCanceledException derives from OperationCanceledException, so it also ends
                // here as a cancel and not as an error.
                Stage = GenerateAudioStage.FileSavingCanceled;
            }
            catch (Exception ex)
            {
                Logger.LogError("Saving message as audio file failed", ex);
                // The error text is set before the stage, so it is ready when it becomes visible.
                Error = ex.Message;
                Stage = GenerateAudioStage.FileSavingEndedWithError;
            }
        }

        /// <summary>
        /// Drops the generated sound, which can be large for long messages.
        /// </summary>
        public void ClosingDialogAndReturningBack()
        {
            // Afterwards UpdateAudioFileFileSize does nothing until analysis runs again.
            wavSoundFile = null;
        }

        private void UpdateAudioFileFileSize()
        {
            if (wavSoundFile == null)
            {
                return;
            }

            // The WAV size is exact, taken from the generated file; compressed sizes come from the
            // compressor's estimate for the format and duration.
            AudioFileFileSize = SelectedAudioFormat.AudioCompressorFormat == null
                ? wavSoundFile.FileSizeInBytes.FormatFileSize()
                : audioCompressorSupportedFormats.EstimateFileSize(SelectedAudioFormat.AudioCompressorFormat.Value, AudioFileDuration).FormatFileSize();
        }
    }
}
