/*
 * Loads the saved learning session results from a repository on a worker task, newest completed
 * first. It publishes them on the main thread as an observable collection. Session count, answered
 * questions and total learning time are computed from that collection, and their notifications are
 * raised whenever it is replaced. Init is the entry point: it gets the repository on first need
 * and then reloads. Any failure is logged and shown as a toast, not thrown. Tab switching is
 * passed on to the parent history view model.
 */
using MorseCode.Models;
using MorseCode.Services;
using MorseCode.Services.Learning;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MorseCode.ViewModels
{
    public class SessionsListViewModel : ViewModelBase
    {
        private IToast toastService;

        private ObservableCollection<LearningSessionResult> sessions;
        public ObservableCollection<LearningSessionResult> Sessions
        {
            get => sessions;
            // The three summary properties are computed from Sessions, so bindings must be told to
            // re-read them when the collection is replaced.
            private set => SetProperty(ref sessions, value, onChanged: () =>
            {
                OnPropertyChanged(nameof(SessionsCount));
                OnPropertyChanged(nameof(AnsweredQuestionsCount));
                OnPropertyChanged(nameof(TotalLearningTime));
            });
        }

        public int SessionsCount => Sessions?.Count ?? 0;
        /// <summary>
        /// Counts correct and incorrect answers of every session together, giving 0 when Sessions
        /// is null.
        /// </summary>
        public int AnsweredQuestionsCount => Sessions?.Sum(session => (session.CorrectAnswersCount + session.IncorrectAnswersCount)) ?? 0;
        public string TotalLearningTime
        {
            get
            {
                var totalLearningTime = new TimeSpan(Sessions?.Sum(session => session.LearningTime.Ticks) ?? 0L);
                // Whole days are turned into hours instead of wrapping at 24: 1 day, 2 h, 5 min
                // and 9 s sums to "26:05:09".
                return $"{((totalLearningTime.Days * 24) + totalLearningTime.Hours)}:{totalLearningTime.Minutes.ToString("00")}:{totalLearningTime.Seconds.ToString("00")}";
            }
        }

        private bool isBusy;
        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        private ILearningSessionsRepository learningSessionsRepository;

        private LearningHistoryViewModel parentViewModel;

        public SessionsListViewModel(IToast toastService, LearningHistoryViewModel parentViewModel)
        {
            this.toastService = toastService;
            this.parentViewModel = parentViewModel;
        }

        public void SwitchToNextTab() => parentViewModel?.SwitchToNextTab();
        public void SwitchToPreviousTab() => parentViewModel?.SwitchToPreviousTab();

        /// <summary>
        /// IsBusy becomes false after the worker task ends, but Sessions is posted to the main
        /// thread, so the new list can arrive just after that.
        /// </summary>
        public async Task Init()
        {
            IsBusy = true;
            await Task.Run(async () =>
                {
                    await EnsureLearningRepositoryIsInited().ConfigureAwait(false);
                    await ReloadSessions().ConfigureAwait(false);
                });
            IsBusy = false;
        }

        private async Task EnsureLearningRepositoryIsInited()
        {
            // If getting the instance fails, the field stays null; ReloadSessions then does
            // nothing, and the next Init tries again.
            if (learningSessionsRepository == null)
            {
                // NOTE: It is better to not startup the platforms-specific implementation if it is not needed,
                //       but tests are also having some issues when done in constructor (because of how it is
                //       async-initialized (maybe it is not completed when accessing it).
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

        private async Task ReloadSessions()
        {
            if (learningSessionsRepository == null)
            {
                return;
            }

            try
            {
                var sessions = await learningSessionsRepository.GetAllSessionsWithoutItemsAsync().ConfigureAwait(false);
                // Sorted by SessionCompleted descending so the most recent session is first.
                sessions = sessions.OrderByDescending(session => session.SessionCompleted).ToList();
                var observaleCollection = new ObservableCollection<LearningSessionResult>(sessions);
                // The assignment raises property change notifications, so it is posted to the main
                // thread instead of running on the worker task.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Sessions = observaleCollection;
                });
            }
            catch (Exception ex)
            {
                LogRepositoryError("Error loading learning sessions", ex);
            }
        }

        /// <summary>
        /// The toast shows the exception's own message, while the log gets the caller's message
        /// together with the exception.
        /// </summary>
        private void LogRepositoryError(string message, Exception ex)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                toastService?.Show(ex.Message, true);
            });
            Logger.LogError(message, ex);
        }
    }
}
