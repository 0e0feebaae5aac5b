/*
 * Runs the learning screen. One LearningViewModel, built from fresh settings and the platform
 * toast service, is shared as the binding context of three child views: start, question and
 * results. On appearing, the page marks the Learn section as current, subscribes to state changes,
 * updates the keyboard settings and resumes the stopwatch. On disappearing, it unsubscribes and
 * forces the settings to save. The toolbar offers the history button only in the start dialog
 * state, and back presses go to the view model before the default handling.
 */
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.Services.Settings;
using MorseCode.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LearnPage : ContentPage
    {
        /// <summary>
        /// Stops a second tap on the history button from starting another navigation while one is
        /// still pending.
        /// </summary>
        private bool sessionsListPageIsOpening = false;


        private LearningViewModel ViewModel => BindingContext as LearningViewModel;

        public LearnPage()
        {
            Logger.SetPage("LearnPage");

            InitializeComponent();

            var settingRepository = new SettingsRepository();
            var settings = new ApplicationSettings(settingRepository);
            var toast = DependencyService.Get<IToast>(DependencyFetchTarget.GlobalInstance);

            BindingContext = new LearningViewModel(settings, toast);

            startLearningContentView.BindingContext = BindingContext;
            startLearningContentView.BindingContextSet();


            questionContentView.BindingContext = BindingContext;
            // The inner view exists only after loading, so its binding, keyboard setup and
            // appearing logic run in this callback; OnAppearing uses null-conditional calls on it
            // for the same reason.
            questionContentView.ActionAfterViewIsLoaded = () =>
            {
                questionContentView.InnerView.BindingContextSet();

                questionContentView.InnerView.UpdateMorseKeyboardSettings(settings);

                questionContentView.InnerView.OnViewAppearing();
            };


            resultsContentView.BindingContext = BindingContext;
        }

        protected async override void OnAppearing()
        {
            Logger.SetPage("LearnPage");

            base.OnAppearing();

            var settings = new ApplicationSettings(new SettingsRepository());
            settings.CurrentApplicationSection = CurrentApplicationSection.Learn;

            RefreshToolbar();

            // Each appearance adds one handler and each disappearance removes it, so handlers
            // never pile up.
            ViewModel.StateChanged += StateChanged;

            questionContentView.InnerView?.UpdateMorseKeyboardSettings(settings);

            await ViewModel.OnAppearing();

            ViewModel.ResumeStopwatch();

            questionContentView.InnerView?.OnViewAppearing();
        }

        protected async override void OnDisappearing()
        {
            base.OnDisappearing();

            ViewModel.StateChanged -= StateChanged;

            ViewModel?.OnDisappearing();

            questionContentView.InnerView?.OnPageDisappearing();

            //Sync settings
            var settings = new ApplicationSettings(new SettingsRepository());
            await settings.ForceSaveAsync();
        }

        private void StateChanged(object sender, LearningViewModel.LearningStateChangedEventArgs e)
        {
            RefreshToolbar();
        }

        private void RefreshToolbar()
        {
            // A missing view model counts as the start dialog, so the history button still shows.
            if ((ViewModel?.CurrentState ?? LearningViewModel.State.StartDialog) == LearningViewModel.State.StartDialog)
            {
                // Skips adding the button when it is already present, so repeated state changes
                // never add a duplicate.
                if (ToolbarItems.Count == 0)
                {
                    ToolbarItems.Add(new ToolbarItem(Strings.LearningHistory, null, async () => await GoToSessionsListPage(), ToolbarItemOrder.Default, 0));
                }
            }
            else
            {
                ToolbarItems.Clear();
            }
        }

        private async Task GoToSessionsListPage()
        {
            if (sessionsListPageIsOpening)
            {
                return;
            }

            sessionsListPageIsOpening = true;

            await Shell.Current.GoToAsync($"//learn/history");

            sessionsListPageIsOpening = false;
        }

        protected override bool OnBackButtonPressed()
        {
            var returnValue = false;
            if (ViewModel != null)
            {
                // True means the view model handled the press, so the page returns true and skips
                // the default back navigation.
                returnValue = ViewModel.HandleBackButtonPressed();
            }

            if (returnValue)
            {
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}
