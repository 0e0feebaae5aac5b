/*
 * Code-behind for a page listing per-character learning statistics: it initializes the view model
 * when shown, opens a character's detail route on selection, goes back on request, and maps swipes
 * to tab changes. The view model is read from BindingContext, so that must be set before
 * OnAppearing or any handler runs.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using MorseCode.Models;
using MorseCode.Services;
using MorseCode.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning.History.CharactersHistory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CharactersListPageContent
    {
        private CharactersHistoryListViewModel ViewModel => BindingContext as CharactersHistoryListViewModel;

        public CharactersListPageContent()
        {
            InitializeComponent();
        }

        public async Task OnAppearing()
        {
            Logger.SetPage(nameof(CharactersListPageContent));
            await ViewModel.Init().ConfigureAwait(false);
        }

        private async void BackToLearning(object sender, EventArgs e)
        {
            // The relative route ".." navigates back one level in the Shell.
            await Shell.Current.GoToAsync("..");
        }

        private async void charactersCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns on deselection (null) or on any item that is not a character statistic.
            if (!(charactersCollectionView.SelectedItem is LearningCharacterBasicStatistics learningCharacterBasicStatistics))
                return;

            ViewModel.IsBusy = true;
            // Encoding keeps characters such as "?" or "&" intact as a query value, e.g. "?"
            // becomes "%3F".
            var route = $"//learn/history/characterDetail?character={WebUtility.UrlEncode(learningCharacterBasicStatistics.Character)}";
            await Shell.Current.GoToAsync(route, true).ConfigureAwait(false);
        }

        private void SwipeLeft(object sender, EventArgs e)
        {
            // Swipes only change tabs when the platform is not Windows.
            if (!PlatformHelper.IsWindows)
                ViewModel.SwitchToNextTab();
        }

        private void SwipeRight(object sender, EventArgs e)
        {
            if (!PlatformHelper.IsWindows)
                ViewModel.SwitchToPreviousTab();
        }
    }
}
