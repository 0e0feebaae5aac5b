/*
 * Shows the results of one stored learning session, picked by the "id" query parameter, and lets
 * the user go back or delete it. Each time the page appears, it fetches the session from the
 * shared LearningSessionsRepository, wraps it in a LearningSessionResultsViewModel bound to
 * resultsView, and sets the page title. If loading fails, the error is logged and shown as a
 * toast, and the page stays unbound.
 */
using System;
using System.Threading.Tasks;
using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.Services.Learning;
using MorseCode.Services.Settings;
using MorseCode.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace MorseCode.Views.Learning.History.SessionsHistory
{
    [QueryProperty(nameof(SessionDetailId), "id")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionDetailPage
    {
        /// <summary>
        /// Shell fills this from the "id" query parameter through the QueryProperty attribute, and
        /// both loading and deleting use it.
        /// </summary>
        public int SessionDetailId { get; set; }
        private readonly IConfirmationDialog confirmationDialog = new DefaultConfirmationDialog();
        private readonly IToast? toastService = DependencyService.Get<IToast>();

        public SessionDetailPage()
        {
            Logger.SetPage(nameof (SessionDetailPage));
            InitializeComponent();
        }

        /// <summary>
        /// The session loads on every appearance, so coming back to the page rebinds the results
        /// and title.
        /// </summary>
        protected override async void OnAppearing()
        {
            Logger.SetPage(nameof (SessionDetailPage));

            base.OnAppearing();

            await LoadSessionDetail(SessionDetailId).ConfigureAwait(false);
        }

        private async Task LoadSessionDetail(int sessionId)
        {
            var model = await GetModel(sessionId);
            // A null model means loading failed and the error was already reported, so the page
            // keeps its current binding and title.
            if (model is null)
            {
                return;
            }

            var settings = new ApplicationSettings(new SettingsRepository());
            var viewModel = new LearningSessionResultsViewModel(settings, model);
            
            resultsView.BindingContext = viewModel;

            // The title comes from a localized format string, with the session's completion date
            // as its argument.
            Title = string.Format(Strings.LearningSessionDetail, model.SessionCompletedDateAsString);
        }

        private async Task<LearningSessionResult?> GetModel(int sessionId)
        {
            try
            {
                var repository = await LearningSessionsRepository.GetInstanceAsync().ConfigureAwait(false);

                var session = await repository.GetSessionAsync(sessionId).ConfigureAwait(false);

                if (session is null)
                {
                    // Throwing here sends a missing session through the same catch path as
                    // repository errors, so the user sees this message as a toast.
                    throw new ApplicationException($"Session with ID {SessionDetailId} not found.");
                }

                return session;
            }
            catch (Exception ex)
            {
                Logger.LogError($"Error loading session with ID {SessionDetailId}.", ex);

                // The toast is posted to the main thread because the awaits above use
                // ConfigureAwait(false) and may resume on another thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    toastService?.Show(ex.Message, true);
                });

                return null;
            }
        }
        
        /// <summary>
        /// ".." moves up one level in Shell navigation.
        /// </summary>
        private async void BackToSessionsList(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// Nothing is deleted unless the user confirms, and on failure the page stays open while
        /// the error is logged and shown.
        /// </summary>
        public async void DiscardThisSession(object sender, EventArgs e)
        {
            var isConfirmed = await confirmationDialog.DisplayDialogAsync(Strings.DiscardSession, Strings.AreYouSureToDiscardSession);

            if (!isConfirmed)
            {
                return;
            }

            try
            {
                var repository = await LearningSessionsRepository.GetInstanceAsync();
                await repository.DeleteAsync(SessionDetailId);

                // The page navigates back only after the delete has finished without throwing.
                await Shell.Current.GoToAsync(".."); // go back
            }
            catch (Exception ex)
            {
                Logger.LogError("Error deleting session", ex);

                toastService?.Show(ex.Message, true);
            }
        }
    }
}
