/*
 * Loads the Q codes of the selected version and filters them by search text across code, meaning
 * and question. Diacritics are stripped and case is ignored. It copies a code to the clipboard and
 * plays it as Morse through a player built on first use, with sound or, on Android only,
 * vibrations. UpdateSoundSettings copies the settings into private properties and drops any
 * existing player, so the next PlayAsync builds a new one from them. Playback needs the translator
 * that EnsureQCodesAreLoaded builds when QCodesVersion is set. CurrentlyPlayedCode and
 * morsePlayerCts are shared by PlayAsync, StopPlaying and StartOrStopPlaying so that only one code
 * plays at a time.
 */
using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.Services.Players;
using MorseCode.Services.Players.SendingSpeed;
using MorseCode.Services.Players.Vibrations;
using MorseCode.Services.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MorseCode.ViewModels
{
    public class QCodesListViewModel : ViewModelBase
    {
        private IApplicationSettings settings;
        private IToast toastService;
        private IBatchedMorsePlayer morsePlayer;
        /// <summary>
        /// Token source of the playback now running; PlayAsync's finally block compares it with its
        /// own source to tell whether a newer playback has replaced it.
        /// </summary>
        private CancellationTokenSource morsePlayerCts;

        /// <summary>
        /// Built in EnsureQCodesAreLoaded from the international Morse code list, and left in place
        /// for later calls; PlayAsync uses it to turn a Q code into Morse text.
        /// </summary>
        private TranslationToMorseService translationToMorseService;

        /// <summary>
        /// Version whose codes are in AllItems; its FileName is compared with QCodesVersion so the
        /// codes are reloaded only when the selected file changes.
        /// </summary>
        private QCodesVersion loadedQCodesVersion;
        public QCodesVersion QCodesVersion { get; set; }

        private bool codesAreLoaded;
        public bool CodesAreLoaded
        {
            get => codesAreLoaded;
            private set
            {
                // SearchCommand's canExecute reads CodesAreLoaded, so the command is asked to
                // re-query whenever loading starts or finishes.
                SetProperty(ref codesAreLoaded, value, onChanged: () =>
                {
                    ((Command<string>)SearchCommand).ChangeCanExecute();
                });
            }
        }

        private List<QCode> allItems;
        public List<QCode> AllItems
        {
            get => allItems;
            set
            {
                allItems = value;
                OnPropertyChanged(nameof(AllItems));
                // The current search is applied again to the new list; assigning null leaves
                // DisplayItems unchanged because ApplyFilters returns early.
                ApplyFilters();
            }
        }

        private List<QCode> displayItems;
        public List<QCode> DisplayItems
        {
            get => displayItems;
            private set
            {
                displayItems = value;
                OnPropertyChanged(nameof(DisplayItems));
            }
        }

        private string searchText;
        public string SearchText
        {
            get => searchText;
            set => SetProperty(ref searchText, value, onChanged: () =>
            {
                ApplyFilters();
            });
        }

        private const string NameForDebugging = "QCodesList";

        private string currentlyPlayedCode;
        public string CurrentlyPlayedCode
        {
            get => currentlyPlayedCode;
            set => SetProperty(ref currentlyPlayedCode, value);
        }
        /// <summary>
        /// Any non-empty CurrentlyPlayedCode counts as playing, so clearing it ends the playing
        /// state without a separate flag.
        /// </summary>
        public bool IsPlaying => !string.IsNullOrEmpty(CurrentlyPlayedCode);
        private IMorseSpeed Speed { get; set; }
        private int ToneFrequency { get; set; }

        /// <summary>
        /// UpdateSoundSettings combines this with the user's vibration setting, so vibration mode
        /// can only be chosen on Android.
        /// </summary>
        private bool CanUseVibrations => PlatformIsAndroid;
        private bool UseVibrationsInsteadOfSound { get; set; }
        private double Volume { get; set; }
        private double NoiseAmount { get; set; }

        private int SamplesPerSecond { get; set; }

        public ICommand SearchCommand { get; private set; }
        public ICommand CopyToClipboardCommand { get; private set; }

        public ICommand PlayCommand { get; private set; }
        public ICommand StopPlayingCommand { get; private set; }
        public ICommand StartOrStopPlayingCommand { get; private set; }

        /// <summary>
        /// A null QCodesVersion ends with no codes and loading marked done, returning before the
        /// Morse translator is built.
        /// </summary>
        public async Task EnsureQCodesAreLoaded()
        {
            if (QCodesVersion == null)
            {
                // empty codes
                AllItems = null;
                CodesAreLoaded = true;
                return;
            }

            // On the first call loadedQCodesVersion is null, so the comparison is null against the
            // selected file name and the codes load; later calls reload only after the file name
            // changes.
            if (QCodesVersion?.FileName != loadedQCodesVersion?.FileName)
            {
                // Search is disabled while the await below runs, and enabled again once the new
                // list is in AllItems.
                CodesAreLoaded = false;
                AllItems = await new QCodesListService().GetAllCodesAsync(QCodesVersion);
                loadedQCodesVersion = QCodesVersion;
                CodesAreLoaded = true;
            }

            if (translationToMorseService == null)
            {
                var selectedMorseCodeVersion = new MorseCodeVersionsService().GetInternationalMorseCode();
                var items = await new MorseCodesListService().GetAllCodesAsync(selectedMorseCodeVersion);
                translationToMorseService = new TranslationToMorseService();
                translationToMorseService.MorseCodesList = items;
            }
        }

        public void OnPageDisappearing()
        {
            StopPlaying();
            ReleasePlayer();
        }

        /// <summary>
        /// Sets up the commands only; no codes or players are loaded here.
        /// </summary>
        public QCodesListViewModel(IApplicationSettings settings, IToast toastService)
        {
            this.settings = settings;
            this.toastService = toastService;

            SearchCommand = new Command<string>(
                execute: (string query) =>
                {
                    SearchText = query;
                },
                canExecute: (string query) =>
                {
                    return CodesAreLoaded;
                });

            CopyToClipboardCommand = new AsyncCommand<string>(
                execute: CopyToClipboard,
                canExecute: (code) => !string.IsNullOrEmpty(code as string));

            PlayCommand = new AsyncCommand<string>(
                execute: (string code) => PlayAsync(code),
                canExecute: (code) => !IsPlaying);

            StopPlayingCommand = new Command(
                execute: (_) =>
                {
                    StopPlaying();
                });

            // This command has no canExecute, so a tap still reaches StartOrStopPlaying while a
            // code is playing.
            StartOrStopPlayingCommand = new AsyncCommand<string>(
                execute: (string code) => StartOrStopPlaying(code));
        }

        /// <summary>
        /// Builds DisplayItems from AllItems. The search text, without diacritics, is matched
        /// against the code as it is and against meaning and question text also stripped of
        /// diacritics. Matching ignores case and uses the current language's special-case handling.
        /// </summary>
        private void ApplyFilters()
        {
            if (AllItems == null)
            {
                return;
            }

            // With empty search text the whole list instance is displayed, not a copy.
            var newDisplayItems = AllItems;

            if (!string.IsNullOrEmpty(SearchText))
            {
                var specialCasesHandlingForCurrentLanguage = LanguageSelectorService.SpecialCasesHandlingForCurrentLanguage;
                var searchTextWithoutDiacritics = searchText.RemoveDiacritics();

                newDisplayItems = newDisplayItems.Where(item =>
                    item.Code.ContainsIgnoreCase(
                        searchTextWithoutDiacritics,
                        specialCasesHandlingForCurrentLanguage) ||

                    ContainsSubstringWithNormalization(
                        item.Meaning,
                        searchTextWithoutDiacritics,
                        specialCasesHandlingForCurrentLanguage) ||

                    ContainsSubstringWithNormalization(
                        item.MeaningQuestion,
                        searchTextWithoutDiacritics,
                        specialCasesHandlingForCurrentLanguage))
                    .ToList();
            }

            DisplayItems = newDisplayItems;
        }

        private bool ContainsSubstringWithNormalization(
            string text,
            string substring,
            SpecialCasesHandling specialCasesHandling)
        {
            // A null or empty meaning never matches.
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            // Note: It is here to remove diacritics when code is present in the meaning already
            var textWithoutDiacritics = text.RemoveDiacritics();
            return textWithoutDiacritics.ContainsIgnoreCase(substring, specialCasesHandling);
        }

        public async Task CopyToClipboard(string code)
        {
            try
            {
                await Clipboard.SetTextAsync(code);

                if (ClipboardTools.ShouldShowToastAfterCopyingToClipboard())
                {
                    toastService?.Show(Strings.CopiedToTheClipboard, true);
                }
            }
            catch (Exception ex)
            {
                // Failures are shown as a toast and logged instead of escaping the command.
                var errorMessage = $"Error when copying the Morse code into the clipboard: {ex.Message}";
                toastService?.Show(errorMessage, true);
                Logger.LogError(errorMessage, ex);
            }
        }
        /// <summary>
        /// The player keeps the values present when it was built; changed settings only apply after
        /// ReleasePlayer clears it and this builds a new one.
        /// </summary>
        private void EnsurePlayerIsCreated()
        {
            if (morsePlayer == null)
            {
                if (UseVibrationsInsteadOfSound)
                {
                    morsePlayer = new BatchedMorsePlayerUsingVibrations(Speed);
                }
                else
                {
                    morsePlayer = new MorsePlayerUsingSingleSoundFile(
                        Speed,
                        ToneFrequency,
                        Volume,
                        NoiseAmount,
                        SamplesPerSecond);
                }
            }
        }

        /// <summary>
        /// Returns at once for an empty code or when something is already playing. Otherwise it
        /// marks the code as playing and plays it on a worker task with a fresh cancellation token.
        /// It shows a toast only for a failure that has a message.
        /// </summary>
        public async Task PlayAsync(string qcodeToBePlayed)
        {
            if (string.IsNullOrEmpty(qcodeToBePlayed))
            {
                return;
            }
            if (IsPlaying)
            {
                return;
            }

            var playbackStatus = PlayingResult.Completed;
            var playbackError = string.Empty;

            // Set before any await so IsPlaying is already true for a second call arriving during
            // this playback.
            CurrentlyPlayedCode = qcodeToBePlayed;
            var cts = new CancellationTokenSource();
            morsePlayerCts = cts;

            try
            {
                EnsurePlayerIsCreated();

                // The null-conditional leaves morseCode null when Translate returns null.
                string morseCode = translationToMorseService.Translate(qcodeToBePlayed)?.TranslatedText;

                // NOTE: Task.Run instead of just awaiting to force sound playing in a sub-thread
                //       to prevent possible blocking of the main thread (there were some slow downs
                //       on some Android devices, especially those which are slow already).
                await Task.Run(async () =>
                {
                    playbackStatus = await morsePlayer.PlayAsync(
                        morseCode,
                        cancellationToken: cts.Token,
                        callerNameForErrorReporting: NameForDebugging);

                    // Read with ?. because ReleasePlayer may have set morsePlayer to null while
                    // the playback ran.
                    playbackError = morsePlayer?.ErrorMessage;
                });

                // Completed or cancelled playbacks, and failures without a message, show nothing.
                if ((playbackStatus == PlayingResult.Failed)
                    && !string.IsNullOrEmpty(playbackError))
                {
                    toastService?.Show(playbackError, false);
                }
            }
            catch { }
            finally
            {
                // The finally block resets the state unless a newer playback has started, so a
                // failed or cancelled play never leaves the UI stuck as playing.
                if (morsePlayerCts == cts)
                {
                    morsePlayerCts = null;
                    CurrentlyPlayedCode = null;
                }
            }
        }
        /// <summary>
        /// Clears the playing state at once instead of waiting for the player to stop.
        /// morsePlayerCts keeps the cancelled source, so that playback's finally block still resets
        /// the state unless a newer PlayAsync has replaced it.
        /// </summary>
        public void StopPlaying()
        {
            morsePlayerCts?.Cancel();
            CurrentlyPlayedCode = null;
        }
        /// <summary>
        /// Toggles playback for one code. If "QRL" is playing and "QRL" is tapped, it only stops.
        /// If "QTH" is tapped instead, it stops "QRL", waits 300 ms and then plays "QTH".
        /// </summary>
        public async Task StartOrStopPlaying(string codeToBePlayed)
        {
            if (IsPlaying == false)
            {
                await PlayAsync(codeToBePlayed);
            }
            else
            {
                // IsPlaying is already true in this branch, so the result depends only on whether
                // the same code was tapped.
                var stopPlayingRequested = IsPlaying && (CurrentlyPlayedCode == codeToBePlayed);
                StopPlaying();
                if (stopPlayingRequested == false)
                {
                    await Task.Delay(300);
                    await PlayAsync(codeToBePlayed);
                }
            }
        }

        /// <summary>
        /// Stops first so the player is not released mid-playback; the next PlayAsync builds a new
        /// player.
        /// </summary>
        private void ReleasePlayer()
        {
            StopPlaying();

            morsePlayer?.Release();
            morsePlayer = null;
        }

        /// <summary>
        /// Copies the sound settings into this view model and releases any existing player, even if
        /// nothing changed, so the next playback uses the current values.
        /// </summary>
        public void UpdateSoundSettings()
        {
            if ((Speed == null) || (Speed.IsEqualTo(settings.Speed) == false))
            {
                Speed = settings.Speed;
            }

            if (ToneFrequency != settings.ToneFrequency)
            {
                ToneFrequency = settings.ToneFrequency;
            }

            // Vibrations are used only if the user enabled them and the platform allows them;
            // otherwise sound is used.
            var newValueOfUseVibrationsInsteadOfSound = settings.UseVibrationsForLearning && CanUseVibrations;

            if (UseVibrationsInsteadOfSound != newValueOfUseVibrationsInsteadOfSound)
            {
                UseVibrationsInsteadOfSound = newValueOfUseVibrationsInsteadOfSound;
            }

            if (Volume != settings.Volume)
            {
                Volume = settings.Volume;
            }

            if (NoiseAmount != settings.NoiseAmount)
            {
                NoiseAmount = settings.NoiseAmount;
            }

            if (SamplesPerSecond != settings.SamplesPerSecond)
            {
                SamplesPerSecond = settings.SamplesPerSecond;
            }

            if (morsePlayer != null)
            {
                ReleasePlayer();
            }
        }
    }
}
