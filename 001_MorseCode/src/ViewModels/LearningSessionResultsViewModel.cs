/*
 * Shows a finished learning session's statistics and a per-code result list sorted by a chosen key
 * and direction. The ordering starts from the application settings. Changing it through
 * SetResultsOrdering writes it back to settings and rebuilds the sorted list. Summary figures fall
 * back to zero when no session result is supplied.
 */
using System;
using System.Collections.Generic;
using MorseCode.Models;
using MorseCode.Services;
using MorseCode.Services.Learning;
using MorseCode.Services.Settings;

namespace MorseCode.ViewModels
{
	public class LearningSessionResultsViewModel : ViewModelBase
	{
		private IApplicationSettings settings;

		/// <summary>
		/// Source of every statistic shown here; it may be null, which the getters below allow for.
		/// </summary>
		private readonly LearningSessionResult model;

		private OrderLearningResultsBy orderLearningResultsBy;

		private bool orderLearningResultsDescending;

		private List<LearningSessionResultItem> resultsForEachMorseCodeOrdered;

		public LearningSessionResultsViewModel(IApplicationSettings settings, LearningSessionResult model)
		{
			this.settings = settings;
			this.model = model;
			// The stored ordering is copied before RecreateOrderedResults runs, so the first list
			// already uses it.
			this.orderLearningResultsBy = settings.OrderLearningResultsBy;
			this.orderLearningResultsDescending = settings.OrderLearningResultsDescending;

			this.RecreateOrderedResults();
		}

		public int CorrectAnswersCount => this.model?.CorrectAnswersCount ?? 0;

		public int IncorrectAnswersCount => this.model?.IncorrectAnswersCount ?? 0;

		public TimeSpan AverageAnswerTime => this.model?.AverageAnswerTime ?? TimeSpan.Zero;

		public string AverageAnswerTimeFormattedSeconds => LearningSessionResult.FormatAverageAnswerTime(this.AverageAnswerTime.TotalSeconds);

		public double CorrectAnswersPercentage => this.model?.CorrectAnswersPercentage ?? default(double);

		/// <summary>
		/// Unlike the other figures, this stays null without a model rather than defaulting to
		/// zero.
		/// </summary>
		public double? SuccessRate => this.model?.SuccessRate;

		public TimeSpan LearningTime => this.model?.LearningTime ?? TimeSpan.Zero;

		public OrderLearningResultsBy OrderLearningResultsBy
		{
			get => this.orderLearningResultsBy;
			private set => this.SetProperty(ref this.orderLearningResultsBy, value, nameof(this.OrderLearningResultsBy), () =>
				{
					if (this.settings != null)
					{
						this.settings.OrderLearningResultsBy = value;
					}

					this.OnPropertyChanged(nameof(this.ResultsForEachMorseCodeOrdered));
				});
		}

		public bool OrderLearningResultsDescending
		{
			get => this.orderLearningResultsDescending;
			private set => this.SetProperty(ref this.orderLearningResultsDescending, value, nameof(this.OrderLearningResultsDescending), () =>
				{
					if (this.settings != null)
					{
						this.settings.OrderLearningResultsDescending = value;
					}

					this.OnPropertyChanged(nameof(this.ResultsForEachMorseCodeOrdered));
				});
		}

		public List<LearningSessionResultItem> ResultsForEachMorseCodeOrdered
		{
			get => this.resultsForEachMorseCodeOrdered;
			private set => this.SetProperty(ref this.resultsForEachMorseCodeOrdered, value, nameof(this.ResultsForEachMorseCodeOrdered));
		}

		/// <summary>
		/// Both fields are handed to SetPropertiesCouple together with one callback. The callback
		/// stores both values in settings, when present, and rebuilds the sorted list once for the
		/// pair instead of once per field.
		/// </summary>
		public void SetResultsOrdering(OrderLearningResultsBy orderBy, bool descending)
		{
			this.SetPropertiesCouple(
				ref this.orderLearningResultsBy, orderBy, nameof(this.OrderLearningResultsBy), 
				ref this.orderLearningResultsDescending, descending, nameof(this.OrderLearningResultsDescending), () =>
				{
					if (this.settings != null)
					{
						this.settings.OrderLearningResultsBy = orderBy;
						this.settings.OrderLearningResultsDescending = descending;
					}

					this.RecreateOrderedResults();
				});
		}

		private void RecreateOrderedResults()
		{
			// With no model, or a model without items, the list becomes null rather than empty.
			this.ResultsForEachMorseCodeOrdered = this.model?.Items?.OrderResultsBy(this.OrderLearningResultsBy, this.OrderLearningResultsDescending);
		}
	}
}
