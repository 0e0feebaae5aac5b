/*
 * Loads learning session results off the UI thread, groups them by the calendar day on which they
 * completed, and exposes them as calendar events plus a one-session summary of the chosen day.
 * LoadEventsAsync obtains the repository lazily and then ReloadEvents rebuilds both the per-day
 * dictionary and the EventCollection, handing them to the main thread. Tapping a day through
 * DayTappedCommand and finishing a reload both end in DaySelected, which reads the dictionary
 * built by the latest reload. If the repository cannot be obtained, the error is toasted and
 * logged and no events are loaded.
 */
using MorseCode.Models;
using MorseCode.Services;
using MorseCode.Services.Learning;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System;

#pragma warning disable CA1416 // Validate platform compatibility (https://github.com/dotnet/roslyn-analyzers/blob/master/src/Microsoft.CodeAnalysis.NetAnalyzers/Microsoft.CodeAnalysis.NetAnalyzers.md#ca1416)
namespace MorseCode.ViewModels
{
    public class CalendarViewModel : ViewModelBase
    {
        /// <summary>
        /// Keys are dates with no time part, taken from SessionCompleted.Date, so DaySelected must
        /// look up dates in the same form; the dictionary is replaced on a background thread and
        /// read on the main thread.
        /// </summary>
        private Dictionary<DateTime, List<LearningSessionResult>> eventsGrouppedByDate = new Dictionary<DateTime, List<LearningSessionResult>>();
        private EventCollection events = new EventCollection();
        private LearningSessionResult summaryForSelectedDay = new LearningSessionResult();
        /// <summary>
        /// Starts at today's date, so the first reload summarizes today before any day is tapped.
        /// </summary>
        public DateTime? selectedDate = DateTimeService.SafeNow.Date;
        private ILearningSessionsRepository learningSessionsRepository;
        private LearningHistoryViewModel parentViewModel;
        private IToast toastService;

        public EventCollection Events
        {
            get => events;
            private set => SetProperty(ref events, value);
        }

        public LearningSessionResult SummaryForSelectedDay
        {
            get => summaryForSelectedDay;
            private set => SetProperty(ref summaryForSelectedDay, value);
        }

        public DateTime? SelectedDate
        {
            get => selectedDate;
            // The change callback recomputes the summary for the new day, with a null date falling
            // back to today.
            private set => SetProperty(ref selectedDate, value, onChanged: () =>
            {
                DaySelected(SelectedDateOrNow);
            });
        }

        private DateTime SelectedDateOrNow => SelectedDate ?? DateTimeService.SafeNow.Date;

        /// <summary>
        /// A new Command is built on each read of the property, and the tapped date arrives as the
        /// command parameter.
        /// </summary>
        public ICommand DayTappedCommand => new Command<DateTime>((DateTime newDate) =>
        {
            SelectedDate = newDate;
        });

        public CalendarViewModel(IToast toastService, LearningHistoryViewModel parentViewModel)
        {
            this.toastService = toastService;
            this.parentViewModel = parentViewModel;
        }

        public void SwitchToNextTab() => parentViewModel?.SwitchToNextTab();

        public void SwitchToPreviousTab() => parentViewModel?.SwitchToPreviousTab();

        public async Task LoadEventsAsync()
        {
            // Task.Run keeps repository access and grouping off the calling thread; the bound
            // properties are assigned later through MainThread in ReloadEvents.
            await Task.Run(async () =>
            {
                await EnsureLearningRepositoryIsInited().ConfigureAwait(false);
                await ReloadEvents().ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        private async Task ReloadEvents()
        {
            // When the repository could not be obtained, nothing is loaded and Events keeps its
            // previous value.
            if (learningSessionsRepository == null) return;

            var allResults = await learningSessionsRepository.GetAllSessionsWithoutItemsAsync().ConfigureAwait(false);
            // For example, two sessions completed at 09:00 and 18:30 on the same day become one
            // key whose list holds both results.
            eventsGrouppedByDate = allResults
                .GroupBy(g => g.SessionCompleted.Date)
                .ToDictionary(g => g.Key, g => g.ToList());
            var newEvents = new EventCollection();
            foreach (var item in eventsGrouppedByDate)
            {
                var eventDate = item.Key;
                var dayResult = item.Value;
                newEvents.Add(eventDate, dayResult);
            }

            // Events and the summary are bound to the UI, so they are assigned on the main thread;
            // the summary is recomputed because the selected day's sessions may have changed.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Events = newEvents;
                DaySelected(SelectedDateOrNow);
            });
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

        void DaySelected(DateTime date)
        {
            // TryGetValue leaves dayData null on a miss, and the following check also treats an
            // empty list as a day without data.
            bool dayDataPresent = eventsGrouppedByDate.TryGetValue(date, out var dayData);
            if (dayData == null || dayData.Count == 0)
            {
                dayDataPresent = false;
            }

            if (dayDataPresent)
            {
                // All sessions of that day are folded into a single result for display.
                SummaryForSelectedDay = dayData!.AggregateToSingleSession();
            }
            else
            {
                SummaryForSelectedDay = GetEmptyDaySummary(date);
            }
        }

        /// <summary>
        /// A blank result carrying only the date, so the summary still shows which day was picked.
        /// </summary>
        private LearningSessionResult GetEmptyDaySummary(DateTime date) => new LearningSessionResult { SessionCompleted = date};

        void LogRepositoryError(string message, Exception ex)
        {
            // The toast is posted to the main thread, while the log call below runs at once on the
            // current thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                toastService?.Show(ex.Message, longToast: true);
            });
            Logger.LogError(message, ex);
        }
    }
}
