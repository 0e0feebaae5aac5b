/*
 * Runs the view model's history import when the page appears and lets the back button or a cancel
 * control stop it through a shared cancellation source. When the import ends, it signals the
 * caller's completion source. If the import was cancelled before it started, it leaves the page.
 */
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MorseCode.Views.Learning.History
{
	public partial class ImportHistory
	{
		private TaskCompletionSource<bool> tcs;
		private bool processing;
		private CancellationTokenSource cts;

		private LearningHistoryViewModel ViewModel => BindingContext as LearningHistoryViewModel;

		public ImportHistory(TaskCompletionSource<bool> waitImportCompletionSource, LearningHistoryViewModel viewModel)
		{
			tcs = waitImportCompletionSource;
			BindingContext = viewModel;
			InitializeComponent();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// The page can appear again while an import is running, and this guard stops a second
			// import from starting.
			if (processing)
			{
				return;
			}

			processing = true;
			cts = new CancellationTokenSource();
			var result = await ViewModel.ImportHistoryAsync(cts.Token);
			processing = false;

			// TrySetResult does not throw if the source was already completed, and it is set
			// whatever the import result.
			tcs.TrySetResult(true);
			// Once this is cleared, the cancel handlers do nothing.
			cts = null;

			if (result == LearningHistoryViewModel.ImportHistoryResult.CancelledBeforeStarted)
			{
				await ReturnBack()
					.ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		protected override bool OnBackButtonPressed()
		{
			if (processing)
			{
				cts?.Cancel();
			}

			return base.OnBackButtonPressed();
		}

		private void CancelImportingHistory(object sender, EventArgs e)
		{
			cts?.Cancel();
		}

		private async void ReturnBack(object sender, EventArgs e)
		{
			await ReturnBack();
		}

		private async Task ReturnBack()
		{
			try
			{
				await Shell.Current.Navigation.PopAsync();
			}
			catch (Exception e)
			{
				Logger.LogError("PopAsync failed in ImportHistory.HistoryImportFinished. Trying to go back using GoToAsync as a workaround.", e);
				// If popping the page fails, this navigates by route instead.
				await Shell.Current.GoToAsync("learn/history");
			}
		}
	}
}
