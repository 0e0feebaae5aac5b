/*
 * Shows a learning history page that holds three child views (sessions, characters and calendar)
 * and displays only one at a time. The constructor creates one view model and gives each child its
 * own sub-view-model. On Windows it also adds export and import menu items. Each tab handler
 * passes through SelectTab, which records the chosen tab, updates the child views' visibility and
 * then calls the chosen child's OnAppearing. The same call runs when the page itself appears.
 */
namespace MorseCode.Views.Learning.History
{
    using System;
    using System.Threading.Tasks;
    using MorseCode.Resources;
    using MorseCode.Services;
    using MorseCode.ViewModels;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LearningHistoryPage2
    {
        /// <summary>
        /// Casts the binding context to the view model, so this yields null if the context holds
        /// another type; every caller uses the null-forgiving operator on it.
        /// </summary>
        private new LearningHistoryViewModel? ViewModel => base.BindingContext as LearningHistoryViewModel;

        public LearningHistoryPage2()
        {
            this.InitializeComponent();

            var viewModel = new LearningHistoryViewModel(DependencyService.Get<IToast>());

            // The page's view model owns the three child view models, and each child receives its
            // own one below.
            this.BindingContext = viewModel;
            this.sessionsListPage.BindingContext = viewModel.SessionsListViewModel;
            this.charactersListPage.BindingContext = viewModel.CharactersHistoryListViewModel;
            this.calendarPage.BindingContext = viewModel.CalendarViewModel;

            if (PlatformHelper.IsWindows)
            {
                // The item's action delegate is empty; the Command bound from the view model does
                // the work.
                this.ToolbarItems.Add(new ToolbarItem(Strings.ExportLearningHistory, null, () => { }, ToolbarItemOrder.Secondary, 0) { Command = this.ViewModel!.OpenExportHistoryDialogCommand });
                this.ToolbarItems.Add(new ToolbarItem(Strings.ImportLearningHistory, null, () => { }, ToolbarItemOrder.Secondary, 0) { Command = this.ViewModel!.OpenImportHistoryDialogCommand });
            }

            // This must be set before the visibility call below, which reads it to decide which
            // child is shown.
            this.ViewModel.SelectedTab = LearningHistoryViewModel.LearningHistoryTabs.Sessions;

            this.SetVisibilityForSelectedTab();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Only the child for the selected tab is refreshed when the page appears.
            await this.OnAppearingForSelectedTab();
        }

        private async void SelectSessionsTab(object sender, EventArgs e)
        {
            await this.SelectTab(LearningHistoryViewModel.LearningHistoryTabs.Sessions).ConfigureAwait(false);
        }

        private async void SelectCharactersTab(object sender, EventArgs e)
        {
            await this.SelectTab(LearningHistoryViewModel.LearningHistoryTabs.Characters).ConfigureAwait(false);
        }

        private async void SelectCalendarTab(object sender, EventArgs e)
        {
            await this.SelectTab(LearningHistoryViewModel.LearningHistoryTabs.Calendar).ConfigureAwait(false);
        }

        private async Task SelectTab(LearningHistoryViewModel.LearningHistoryTabs tab)
        {
            // Tapping the tab that is already selected returns early, so that child's OnAppearing
            // does not run again.
            if (this.ViewModel!.SelectedTab == tab)
            {
                return;
            }

            this.ViewModel.SelectedTab = tab;

            // Visibility is updated before the refresh, so the child is already shown when its
            // OnAppearing runs.
            this.SetVisibilityForSelectedTab();

            await this.OnAppearingForSelectedTab().ConfigureAwait(false);
        }

        private void SetVisibilityForSelectedTab()
        {
            // For each of the three known tab values exactly one flag is true; any other value
            // hides all three children.
            this.sessionsListPage.IsVisible = this.ViewModel!.SelectedTab == LearningHistoryViewModel.LearningHistoryTabs.Sessions;
            this.charactersListPage.IsVisible = this.ViewModel!.SelectedTab == LearningHistoryViewModel.LearningHistoryTabs.Characters;
            this.calendarPage.IsVisible = this.ViewModel!.SelectedTab == LearningHistoryViewModel.LearningHistoryTabs.Calendar;
        }

        private Task OnAppearingForSelectedTab()
        {
            switch (this.ViewModel!.SelectedTab)
            {
                case LearningHistoryViewModel.LearningHistoryTabs.Sessions:
                    return this.sessionsListPage.OnAppearing();
                case LearningHistoryViewModel.LearningHistoryTabs.Characters:
                    return this.charactersListPage.OnAppearing();
                case LearningHistoryViewModel.LearningHistoryTabs.Calendar:
                    return this.calendarPage.OnAppearing();
                default:
                    // A tab value outside the three cases has no child to refresh, so a completed
                    // task is returned.
                    return Task.CompletedTask;
            }
        }
    }
}
