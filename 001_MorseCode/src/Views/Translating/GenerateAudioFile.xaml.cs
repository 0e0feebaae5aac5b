/*
 * Page that drives saving the message as an audio file: on appearing it has its view model analyze
 * the message, the start handler runs the save with a new cancellation source, and back or cancel
 * either stops a running save or leaves the page. The cts field is non-null only while a save is
 * running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Translating
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GenerateAudioFile : ContentPage
	{
		private GenerateAudioFileViewModel? ViewModel => this.BindingContext as GenerateAudioFileViewModel;

		private CancellationTokenSource? cts;

		public GenerateAudioFile(GenerateAudioFileViewModel viewModel)
		{
			this.BindingContext = viewModel;
			this.InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			this.ViewModel.AnalyzeMessageForSavingAsAudioFile();
		}

		private async void StartAudioGenerating(object sender, EventArgs e)
		{
			this.cts = new CancellationTokenSource();
			await this.ViewModel.SaveMessageAsAudioFileAsync(this.cts.Token);

			// Clearing the source after the save lets a later cancel leave the page instead of
			// signalling a finished token.
			this.cts = null;

			// After success or cancellation the page leaves; on the error stage it stays open.
			if (this.ViewModel.Stage != GenerateAudioFileViewModel.GenerateAudioStage.FileSavingEndedWithError)
			{
				await this.ReturnBack();
			}
		}

		protected override bool OnBackButtonPressed()
		{
			try
			{
				this.CancelAudioGenerating();
				// Returning true suppresses the default back navigation, since the page leaves
				// itself through ReturnBack.
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private async Task ReturnBack()
		{
			this.ViewModel.ClosingDialogAndReturningBack();

			try
			{
				await Shell.Current.Navigation.PopAsync();
			}
			catch (Exception e)
			{
				Logger.LogError("PopAsync failed in " + nameof(GenerateAudioFile) + "." + "ReturnWithPassword" + ". Trying to go back using " + nameof(Shell.GoToAsync) + " as a workaround.", e);

				// Fallback to an absolute route when popping the page throws.
				await Shell.Current.GoToAsync("//translateText");
			}
		}

		private async void CancelAudioGenerating(object sender, EventArgs e)
		{
			await this.CancelAudioGenerating();
		}

		private async Task CancelAudioGenerating()
		{
			// During a save, cancelling only signals the token; StartAudioGenerating then
			// navigates back once the save returns.
			if (this.cts is not null)
			{
				this.cts.Cancel();
			}
			else
			{
				await this.ReturnBack();
			}
		}
	}
}
