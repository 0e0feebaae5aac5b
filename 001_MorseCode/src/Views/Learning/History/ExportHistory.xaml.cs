/*
 * Runs a history export as soon as the page appears and reports completion to its creator through
 * the supplied TaskCompletionSource. A cancellation source, kept only while the export runs, lets
 * the back button or the cancel handler stop it. If the view model reports no error message
 * afterwards, the page navigates back by itself; otherwise it stays open.
 */
using MorseCode.Services;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning.History
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExportHistory : ContentPage
    {
        readonly TaskCompletionSource<bool> tcs;
        /// <summary>
        /// Set while the export runs, so a repeated OnAppearing does not start a second export.
        /// </summary>
        bool processing;
        CancellationTokenSource cts;

        ViewModels.LearningHistoryViewModel ViewModel => BindingContext as ViewModels.LearningHistoryViewModel;

        public ExportHistory(TaskCompletionSource<bool> waitExportCompletionSource, ViewModels.LearningHistoryViewModel viewModel)
        {
            tcs = waitExportCompletionSource;

            BindingContext = viewModel;

            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (processing)
            {
                return;
            }
            processing = true;

            cts = new CancellationTokenSource();

            await ViewModel.ExportHistoryAsync(cts.Token);

            processing = false;

            // TrySetResult does not throw if the task was already completed, for example after an
            // earlier export on this page.
            tcs.TrySetResult(true);

            // Cleared so that later cancel calls do nothing.
            cts = null;

            if (string.IsNullOrEmpty(ViewModel.HistoryExportErrorMessage))
            {
                await ReturnBack();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (processing)
            {
                // Cancels the running export but still returns the base result.
                cts?.Cancel();
            }

            return base.OnBackButtonPressed();
        }

        void CancelExportingHistory(object sender, EventArgs e)
        {
            cts?.Cancel();
        }

        async void ReturnBack(object sender, EventArgs e)
        {
            await ReturnBack();
        }

        async Task ReturnBack()
        {
            try
            {
                await Shell.Current.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                Logger.LogError("PopAsync failed in ExportHistory.HistoryExportFinished. Trying to go back using GoToAsync as a workaround.", ex);

                // If popping fails, navigating to the history route is used instead.
                await Shell.Current.GoToAsync("learn/history");
            }
        }
    }
}
