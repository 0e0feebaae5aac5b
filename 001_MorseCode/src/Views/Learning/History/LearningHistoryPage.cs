/*
 * Shows one of three learning-history panes (sessions, characters, calendar) at a time, chosen by
 * the view model's SelectedTab. The commands and click handlers all funnel into SelectTab, which
 * only writes SelectedTab. The view model's change notification then drives the work: the
 * constructor's handler toggles pane visibility and asks the newly shown pane to load. OnAppearing
 * repeats that load for whichever tab is current.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MorseCode.Services;
using MorseCode.ViewModels;
using MorseCode.Views.Learning.History.CharactersHistory;
using MorseCode.Views.Learning.History.SessionsHistory;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning.History;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LearningHistoryPage : ContentPage
{
	private LearningHistoryViewModel? ViewModel => this.BindingContext as LearningHistoryViewModel;

	/// <summary>
	/// Each read of these properties builds a new AsyncCommand; all three end up in SelectTab with
	/// their fixed tab.
	/// </summary>
	public ICommand SelectSessionsTabCommand => new AsyncCommand(async () => await this.SelectSessionsTab().ConfigureAwait(false));

	public ICommand SelectCharactersTabCommand => new AsyncCommand(async () => await this.SelectCharactersTab().ConfigureAwait(false));

	public ICommand SelectCalendarTabCommand => new AsyncCommand(async () => await this.SelectCalendarTab().ConfigureAwait(false));

	public LearningHistoryPage()
	{
		InitializeComponent();
		var viewModel = new LearningHistoryViewModel(DependencyService.Get<IToast>());
		this.BindingContext = viewModel;

		// Each pane is bound to its own child view model rather than inheriting the page's binding
		// context.
		this.sessionsListPane.BindingContext = viewModel.SessionsListViewModel;
		this.charactersListPane.BindingContext = viewModel.CharactersHistoryListViewModel;
		this.calendarPane.BindingContext = viewModel.CalendarViewModel;

		// Sessions is set before the PropertyChanged handler is attached, so that handler does not
		// run here. Visibility is therefore applied explicitly, and the pane's load waits for
		// OnAppearing.
		this.ViewModel.SelectedTab = LearningHistoryViewModel.LearningHistoryTabs.Sessions;
		this.SetVisibilityForSelectedTab();
		viewModel.PropertyChanged += async (sender, e) =>
		{
			if (e.PropertyName == nameof(LearningHistoryViewModel.SelectedTab))
			{
				this.SetVisibilityForSelectedTab();
				// Loading follows the visibility change, so the pane being loaded is already the
				// one shown.
				await this.OnAppearingForSelectedTab().ConfigureAwait(false);
			}
		};
	}

	/// <inheritdoc />
	protected override async void OnAppearing()
	{
		base.OnAppearing();
		// This runs on every appearance, so the selected pane reloads, for example after returning
		// from another page.
		await this.OnAppearingForSelectedTab().ConfigureAwait(false);
	}

	/// <summary>
	/// These (sender, e) overloads serve as event handlers and share the same path as the commands.
	/// </summary>
	private async void SelectSessionsTab(object sender, EventArgs e) => await this.SelectSessionsTab().ConfigureAwait(false);

	private async Task SelectSessionsTab() => await this.SelectTab(LearningHistoryViewModel.LearningHistoryTabs.Sessions).ConfigureAwait(false);

	private async void SelectCharactersTab(object sender, EventArgs e) => await this.SelectCharactersTab().ConfigureAwait(false);

	private async Task SelectCharactersTab() => await this.SelectTab(LearningHistoryViewModel.LearningHistoryTabs.Characters).ConfigureAwait(false);

	private async void SelectCalendarTab(object sender, EventArgs e) => await this.SelectCalendarTab().ConfigureAwait(false);

	private async Task SelectCalendarTab() => await this.SelectTab(LearningHistoryViewModel.LearningHistoryTabs.Calendar).ConfigureAwait(false);

	/// <summary>
	/// Selects the specified tab making it visible and hiding all other tabs.
	/// </summary>
	private async Task SelectTab(LearningHistoryViewModel.LearningHistoryTabs tab)
	{
		// Reselecting the current tab returns without assigning, so no change handling or reload
		// is started from here.
		if (this.ViewModel.SelectedTab == tab)
		{
			return;
		}

		this.ViewModel.SelectedTab = tab;
	}

	private void SetVisibilityForSelectedTab()
	{
		// For each of the three enum values exactly one pane is visible; any other value hides all
		// three.
		this.sessionsListPane.IsVisible = this.ViewModel.SelectedTab == LearningHistoryViewModel.LearningHistoryTabs.Sessions;
		this.charactersListPane.IsVisible = this.ViewModel.SelectedTab == LearningHistoryViewModel.LearningHistoryTabs.Characters;
		this.calendarPane.IsVisible = this.ViewModel.SelectedTab == LearningHistoryViewModel.LearningHistoryTabs.Calendar;
	}

	private Task OnAppearingForSelectedTab() => this.ViewModel.SelectedTab switch
	{
		LearningHistoryViewModel.LearningHistoryTabs.Sessions => this.sessionsListPane.OnAppearing(),
		LearningHistoryViewModel.LearningHistoryTabs.Characters => this.charactersListPane.InnerView?.OnAppearing() ?? Task.CompletedTask,
		LearningHistoryViewModel.LearningHistoryTabs.Calendar => this.calendarPane.InnerView?.OnAppearing() ?? Task.CompletedTask,
		_ => Task.CompletedTask,
	};
}
