/*
 * Loads per-character learning statistics on a background thread, keeps only characters answered
 * at least once, and publishes them sorted by default character group and then by character. Init
 * raises the busy flag, obtains the repository lazily, reloads, and clears the flag. The
 * collection is assigned on the main thread, and that assignment raises changes for the count and
 * for two description strings computed from it. Those descriptions find the earliest and the
 * latest first-appearance time among answered characters and list every character sharing that
 * time, followed by its short date. Repository errors are shown as a long toast and logged.
 */
using System;
using MorseCode.Models;
using MorseCode.Services;
using MorseCode.Services.Learning;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

#pragma warning disable CA1416 // Validate platform compatibility (https://github.com/dotnet/roslyn-analyzers/blob/master/src/Microsoft.CodeAnalysis.NetAnalyzers/Microsoft.CodeAnalysis.NetAnalyzers.md#ca1416)
namespace MorseCode.ViewModels
{
    public class CharactersHistoryListViewModel : ViewModelBase
    {
        private IToast toastService;
        private ObservableCollection<LearningCharacterBasicStatistics> characters;
        private bool isBusy;
        private ILearningSessionsRepository? learningSessionsRepository;
        private LearningHistoryViewModel parentViewModel;

        public ObservableCollection<LearningCharacterBasicStatistics> Characters
        {
            get => characters;
            // The derived values are refreshed only when the whole collection is replaced; items
            // added to the existing collection in place would not update them.
            private set => SetProperty(ref characters, value, onChanged: () =>
            {
                OnPropertyChanged(nameof(CharactersCount));
                OnPropertyChanged(nameof(FirstLearnedCharactersDescription));
                OnPropertyChanged(nameof(MostRecentlyLearnedCharactersDescription));
            });
        }

        public int CharactersCount => Characters?.Count ?? 0;

        public string FirstLearnedCharactersDescription
        {
            get
            {
                // A null or empty collection shows a dash before any query runs.
                if (Characters == null || Characters.Count == 0)
                {
                    return "-";
                }

                // Takes the earliest first-appearance time among answered characters; when none
                // match, FirstOrDefault gives the default value, which the next check turns into
                // an empty string.
                var learningStarted = Characters?.Where(it => it.AnsweredAtLeastOnce)
                    .OrderBy(it => it.AppeardFirstTime)
                    .Select(it => it.AppeardFirstTime)
                    .FirstOrDefault();

                if (learningStarted == null)
                {
                    return string.Empty;
                }

                // Matches the exact same timestamp, not merely the same day; for example, if A and
                // E first appeared at one timestamp, both are listed, ordered by group and then by
                // character.
                var firstCharactersLearned = Characters?.Where(it => it.AnsweredAtLeastOnce && it.AppeardFirstTime == learningStarted)
                    .OrderBy(it => (int)it.GetDefaultCharacterGroup())
                    .ThenBy(it => it.Character)
                    .ToList();

                if (firstCharactersLearned == null)
                {
                    return string.Empty;
                }

                string date = learningStarted?.ToShortDateString() ?? "-";

                // Joins the items' ToString results with commas and appends the short date in
                // parentheses.
                return string.Join(", ", firstCharactersLearned) + $" ({date})";
            }
        }

        public string MostRecentlyLearnedCharactersDescription
        {
            get
            {
                if (Characters == null || Characters.Count == 0)
                {
                    return "-";
                }

                // Same query in descending order, so it picks the latest first-appearance time,
                // giving the most recently added batch.
                var whenLastCharacterWasAdded = Characters?.Where(it => it.AnsweredAtLeastOnce)
                    .OrderByDescending(it => it.AppeardFirstTime)
                    .Select(it => it.AppeardFirstTime)
                    .FirstOrDefault();

                if (whenLastCharacterWasAdded == null)
                {
                    return string.Empty;
                }

                var lastCharactersLearned = Characters?.Where(it => it.AnsweredAtLeastOnce && it.AppeardFirstTime == whenLastCharacterWasAdded)
                    .OrderBy(it => (int)it.GetDefaultCharacterGroup())
                    .ThenBy(it => it.Character)
                    .ToList();

                if (lastCharactersLearned == null)
                {
                    return string.Empty;
                }

                string date = whenLastCharacterWasAdded?.ToShortDateString() ?? "-";

                return string.Join(", ", lastCharactersLearned) + $" ({date})";
            }
        }

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        public CharactersHistoryListViewModel(IToast toastService, LearningHistoryViewModel parentViewModel)
        {
            this.toastService = toastService;
            this.parentViewModel = parentViewModel;
        }

        public void SwitchToNextTab() => parentViewModel?.SwitchToNextTab();

        public void SwitchToPreviousTab() => parentViewModel?.SwitchToPreviousTab();

        /// <summary>
        /// The Task.Run await has no ConfigureAwait(false), so clearing IsBusy resumes on the
        /// captured context, typically the UI thread that started Init.
        /// </summary>
        public async Task Init()
        {
            IsBusy = true;
            await Task.Run(async () =>
            {
                await EnsureLearningRepositoryIsInited().ConfigureAwait(false);
                await ReloadCharacters().ConfigureAwait(false);
            });
            IsBusy = false;
        }

        private async Task EnsureLearningRepositoryIsInited()
        {
            if (learningSessionsRepository == null)
            {
                try
                {
                    learningSessionsRepository = await LearningSessionsRepository.GetInstanceAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    LogRepositoryError("Error getting repository instance.", ex);
                }
            }
        }

        private async Task ReloadCharacters()
        {
            // A failed repository lookup was already reported; Characters keeps its previous
            // value, which is null before the first successful load.
            if (learningSessionsRepository == null) return;
            try
            {
                var unorderedList = await this.learningSessionsRepository.GetCharactersStatisticsWithoutItemsAsync().ConfigureAwait(false);
                // Unanswered characters are dropped; casting the group to int sorts groups by
                // their numeric enum value, then by character within a group.
                var list = unorderedList
                    .Where(ch => ch.AnsweredAtLeastOnce)
                    .OrderBy(ch => (int)ch.GetDefaultCharacterGroup()).ThenBy(ch => ch.Character)
                    .ToList();
                var observaleCollection = new ObservableCollection<LearningCharacterBasicStatistics>(list);
                // The collection is built off the UI thread, and only the assignment, which raises
                // the bound notifications, is marshalled to the main thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Characters = observaleCollection;
                });
            }
            catch (Exception ex)
            {
                LogRepositoryError("Error loading learning history for characters", ex);
            }
        }

        /// <summary>
        /// The toast is posted to the main thread because it touches UI, while the log call runs
        /// immediately, so the log entry can come before the toast appears.
        /// </summary>
        void LogRepositoryError(string message, Exception ex)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                toastService?.Show(ex.Message, longToast: true);
            });
            Logger.LogError(message, ex);
        }
    }
}
