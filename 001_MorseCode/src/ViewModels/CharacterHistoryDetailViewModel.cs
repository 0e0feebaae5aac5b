/*
 * Presents one character's statistics together with its per-session items, sorted by a chosen key
 * and direction that are saved to application settings. The constructor reads the initial ordering
 * from settings and builds the sorted list once. SetResultsOrdering changes key and direction
 * together through SetPropertiesCouple and rebuilds the list. The counts and percentage read
 * straight from the model and fall back to zero when it is null.
 */
using MorseCode.Services.Learning;
using MorseCode.Services.Settings;
using MorseCode.Models;
using System.Collections.Generic;

namespace MorseCode.ViewModels
{
    public class CharacterHistoryDetailViewModel : ViewModelBase
    {
        private IApplicationSettings? settings;
        private readonly LearningCharacterBasicStatistics? model;
        private OrderCharacterResultsBy orderCharacterResultsBy;
        private bool orderCharacterResultsDescending;
        private List<LearningCharacterBasicStatisticsItem>? resultsBySessionOrdered;

        public CharacterHistoryDetailViewModel(IApplicationSettings settings, LearningCharacterBasicStatistics model)
        {
            this.settings = settings;
            this.model = model;
            this.orderCharacterResultsBy = settings.OrderCharacterResultsBy;
            this.orderCharacterResultsDescending = settings.OrderCharacterResultsDescending;
            RecreateOrderedResults();
        }

        public int CorrectAnswersCount => model?.CorrectlyAnswered ?? 0;

        public int IncorrectAnswersCount => model?.IncorrectlyAnswered ?? 0;

        public double CorrectAnswersPercentage => model?.CorrectAnswersPercentage ?? 0.0;

        public double? SuccessRate => model?.SuccessRate;

        public OrderCharacterResultsBy OrderCharacterResultsBy
        {
            get => orderCharacterResultsBy;
            // Saves the new key to settings and notifies bindings of ResultsBySessionOrdered; the
            // list itself is rebuilt only by RecreateOrderedResults.
            private set => SetProperty(ref orderCharacterResultsBy, value, onChanged: () => 
            {
                if (settings != null)
                {
                    settings.OrderCharacterResultsBy = value;
                }
                OnPropertyChanged(nameof(ResultsBySessionOrdered));
            });
        }

        public bool OrderCharacterResultsDescending
        {
            get => orderCharacterResultsDescending;
            // Like the ordering key, this writes the direction to settings and raises a change
            // notification without re-sorting the list itself.
            private set => SetProperty(ref orderCharacterResultsDescending, value, onChanged: () => 
            {
                if (settings != null)
                {
                    settings.OrderCharacterResultsDescending = value;
                }
                OnPropertyChanged(nameof(ResultsBySessionOrdered));
            });
        }

        public List<LearningCharacterBasicStatisticsItem>? ResultsBySessionOrdered
        {
            get => resultsBySessionOrdered;
            private set => SetProperty(ref resultsBySessionOrdered, value);
        }

        public void SetResultsOrdering(OrderCharacterResultsBy orderBy, bool descending)
        {
            // A single change callback covers both fields, writing both settings and then
            // rebuilding the sorted list.
            SetPropertiesCouple(
                ref orderCharacterResultsBy, orderBy, nameof(OrderCharacterResultsBy),
                ref orderCharacterResultsDescending, descending, nameof(OrderCharacterResultsDescending), onChanged: () =>
            {
                if (settings != null)
                {
                    settings.OrderCharacterResultsBy = orderBy;
                    settings.OrderCharacterResultsDescending = descending;
                }
                RecreateOrderedResults();
            });
        }

        void RecreateOrderedResults()
        {
            // The sort reads the current property values, so both fields must already hold the new
            // ordering; the result is null when the model or its Items is null.
            ResultsBySessionOrdered = model?.Items?.OrderResultsBy(OrderCharacterResultsBy, OrderCharacterResultsDescending);
        }
    }
}
