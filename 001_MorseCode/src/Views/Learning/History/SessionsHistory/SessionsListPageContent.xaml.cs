/*
 * Code-behind for a view listing past learning sessions. The host calls OnAppearing, which logs
 * the page and initialises the view model. Picking a session opens its detail page through a Shell
 * route, and swipes switch tabs except on Windows.
 */
using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning.History.SessionsHistory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionsListPageContent : ContentView
    {
        /// <summary>
        /// Is null unless BindingContext is a SessionsListViewModel, and the handlers below rely on
        /// it being set.
        /// </summary>
        SessionsListViewModel ViewModel => BindingContext as SessionsListViewModel;

        public SessionsListPageContent()
        {
            InitializeComponent();
        }

        public async Task OnAppearing()
        {
            Logger.SetPage(nameof(SessionsListPageContent));
            await ViewModel.Init().ConfigureAwait(false);
        }

        private async void BackToLearning(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("..");
        }

        private async void sessionsCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedSessionResult = sessionsCollectionView.SelectedItem as LearningSessionResult;
            // SelectedItem is null when the selection is cleared, so that event does not navigate.
            if (selectedSessionResult is null) { return; }

            ViewModel.IsBusy = true;
            // The session Id goes in as a query parameter, so an Id of 7 gives
            // "//learn/history/sessionDetail?id=7".
            var pageUrl = $"//learn/history/sessionDetail?id={selectedSessionResult.Id}";
            await Shell.Current.GoToAsync(pageUrl, animate: true).ConfigureAwait(false);
        }

        private void SwipeLeft(object sender, EventArgs e)
        {
            // On Windows, swipes leave the current tab unchanged.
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
