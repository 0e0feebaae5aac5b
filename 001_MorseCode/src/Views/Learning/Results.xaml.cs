/*
 * Code-behind for a page showing learning results, where tapping a column reorders the results
 * through the bound view model. Each tap handler passes its column to ChangeOrder, which switches
 * to a new column ascending or reverses the direction when the current column is tapped again.
 */
using MorseCode.ViewModels;
using MorseCode.Services.Learning;
using Xamarin.Forms.Xaml;
using System;

namespace MorseCode.Views.Learning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Results
    {
        private Services.Settings.ApplicationSettings settings;

        private LearningSessionResultsViewModel ViewModel
        {
            // Yields null when the binding context is not a LearningSessionResultsViewModel, so a
            // tap before the context is set throws in ChangeOrder.
            get => BindingContext as LearningSessionResultsViewModel;
        }

        public Results()
        {
            var settingsRepository = new Services.Settings.SettingsRepository();
            settings = new Services.Settings.ApplicationSettings(settingsRepository);
            InitializeComponent();
        }

        public bool GradientsEnabled
        {
            get => settings.GradientsEnabled;
        }

        private void ChangeOrder(OrderLearningResultsBy clickedColumn)
        {
            // Example: with Count descending, tapping Character gives Character ascending, and
            // tapping Count gives Count ascending.
            if (ViewModel.OrderLearningResultsBy != clickedColumn)
            {
                ViewModel.SetResultsOrdering(clickedColumn, false);
            }
            else
            {
                ViewModel.SetResultsOrdering(ViewModel.OrderLearningResultsBy, !ViewModel.OrderLearningResultsDescending);
            }
        }

        private void OrderByCharacter(object sender, EventArgs e)
        {
            ChangeOrder(OrderLearningResultsBy.Character);
        }

        private void OrderByCount(object sender, EventArgs e)
        {
            ChangeOrder(OrderLearningResultsBy.Count);
        }

        private void OrderBySuccessRate(object sender, EventArgs e)
        {
            ChangeOrder(OrderLearningResultsBy.SuccessRate);
        }

        private void OrderByAnswerTime(object sender, EventArgs e)
        {
            ChangeOrder(OrderLearningResultsBy.AverageAnswerTime);
        }
    }
}
