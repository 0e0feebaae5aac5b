/*
 * Shows the learning statistics recorded for one Morse character and lets the user re-sort its
 * result list. Shell navigation fills Character from the "character" query value. Each time the
 * page appears, it loads that character's statistics from the learning sessions repository, wraps
 * them in a view model and binds it. On failure it logs, shows a toast and leaves the page
 * unbound. The column tap handlers all go through ChangeOrder, which acts only once a view model
 * is bound.
 */
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.Services.Learning;
using MorseCode.Services.Settings;
using MorseCode.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning.History.CharactersHistory
{
    [QueryProperty(nameof(Character), "character")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CharacterDetailPage : ContentPage
    {
        /// <summary>
        /// Set by Shell from the "character" query parameter before the page appears; it is both
        /// the repository lookup key and the value put into the title.
        /// </summary>
        public string Character { get; set; }

        /// <summary>
        /// Null until a load succeeds, because the binding context is only assigned then.
        /// </summary>
        private CharacterHistoryDetailViewModel ViewModel => BindingContext as CharacterHistoryDetailViewModel;

        private IToast toastService = DependencyService.Get<IToast>();
        public CharacterDetailPage()
        {
            Logger.SetPage(nameof(CharacterDetailPage));
            InitializeComponent();
        }


        protected async override void OnAppearing()
        {
            // Set again here, not just in the constructor, so returning to an existing instance of
            // the page also records it.
            Logger.SetPage(nameof(CharacterDetailPage));
            base.OnAppearing();

            await LoadCharacterDetail(Character).ConfigureAwait(false);
        }

        private async Task LoadCharacterDetail(string character)
        {
            var model = await GetModel(character);

            // Null means the lookup failed and was already reported, so the page keeps whatever
            // binding context and title it had.
            if (model == null)
            {
                return;
            }

            var viewModel = new CharacterHistoryDetailViewModel(new ApplicationSettings(new SettingsRepository()), model);
            BindingContext = viewModel;

            Title = string.Format(Strings.LearningHistoryForCharacter, character);
        }

        private async Task<Models.LearningCharacterBasicStatistics> GetModel(string character)
        {
            try
            {
                var repository = await LearningSessionsRepository.GetInstanceAsync().ConfigureAwait(false);

                var model = await repository.GetCharacterStatisticsAsync(character).ConfigureAwait(false);

                // Turning a missing record into an exception sends it down the same log-and-toast
                // path as repository errors.
                if (model == null)
                {
                    throw new ApplicationException("History for character " + character + " not found.");
                }

                return model;
            }
            catch (Exception ex)
            {
                Services.Logger.LogError("History for character " + character + " not found.", ex);
                // After ConfigureAwait(false) this catch may run off the UI thread, so the toast
                // is marshalled to the main thread.
                MainThread.BeginInvokeOnMainThread(() => { toastService?.Show(ex.Message, longToast: true); });
                return null;
            }
        }

        private async void BackToCharactersList(object sender, EventArgs e)
        {
            // The ".." route pops back to the previous page in the Shell navigation stack.
            await Shell.Current.GoToAsync("..");
        }

        private void ChangeOrder(OrderCharacterResultsBy clickedColumn)
        {
            if (ViewModel == null)
            {
                return;
            }

            // A newly chosen column starts ascending, and clicking the current column flips the
            // direction. For example, Date ascending plus a Date click gives Date descending, and
            // a following Count click gives Count ascending.
            if (ViewModel.OrderCharacterResultsBy != clickedColumn)
            {
                ViewModel.SetResultsOrdering(clickedColumn, false);
            }
            else
            {
                ViewModel.SetResultsOrdering(ViewModel.OrderCharacterResultsBy, !ViewModel.OrderCharacterResultsDescending);
            }
        }

        private void OrderByDate(object sender, EventArgs e)
        {
            ChangeOrder(OrderCharacterResultsBy.Date);
        }

        private void OrderByCount(object sender, EventArgs e)
        {
            ChangeOrder(OrderCharacterResultsBy.Count);
        }

        private void OrderBySuccessRate(object sender, EventArgs e)
        {
            ChangeOrder(OrderCharacterResultsBy.SuccessRate);
        }

        private void OrderByAnswerTime(object sender, EventArgs e)
        {
            ChangeOrder(OrderCharacterResultsBy.AverageAnswerTime);
        }
    }
}
