/*
 * Shows a popup that asks for a password and can show a live preview of the decrypted message. The
 * constructor sets the display texts and size limits, decides once whether a preview is possible,
 * then focuses the entry after a short delay. Each change to TypedPassword raises change
 * notifications so bindings re-read MessagePreview, which is computed again from the previewer. OK
 * (with non-empty text) or Cancel stores ConfirmedPassword, which is null on cancel, and then
 * closes the dialog.
 */
using System;
using System.Threading.Tasks;
using MorseCode.Services;
using MorseCode.Services.SimpleCiphers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Translating
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EnterPasswordPage : DefaultPopup
	{
		private string typedPassword;
		private DecryptMessagePreviewer messagePreviewer;

		public string PageTitle { get; set; }

		public string InfoText { get; set; }

		public string InfoLinkTitle { get; set; }

		public string InfoLinkUrl { get; set; }

		public bool CanPreviewMessage { get; private set; }

		/// <summary>
		/// This and the next property never both return true: on Android the preview sits above the
		/// text box, elsewhere below it.
		/// </summary>
		public bool CanPreviewMessageUnderTextBox => this.CanPreviewMessage && !PlatformHelper.IsAndroid;

		public bool CanPreviewMessageOverTextBox => this.CanPreviewMessage && PlatformHelper.IsAndroid;

		public string MessagePreview
		{
			// Nothing is cached, so each read calls the previewer again with the current password.
			get { return (!this.CanPreviewMessage || string.IsNullOrEmpty(this.TypedPassword)) ? null : this.messagePreviewer.GetPreview(this.TypedPassword); }
		}

		public string TypedPassword
		{
			get
			{
				return this.typedPassword;
			}

			set
			{
				if (this.typedPassword != value)
				{
					this.typedPassword = value;
					this.OnPropertyChanged(nameof(TypedPassword));
					// MessagePreview depends on the typed password, so its bindings must be told
					// to refresh as well.
					this.OnPropertyChanged(nameof(MessagePreview));
				}
			}
		}

		public string ConfirmedPassword { get; set; }

		public EnterPasswordPage(string pageTitle, string infoText, Size minSize, Size maxSize, string infoLinkTitle = null, string infoLinkUrl = null, DecryptMessagePreviewer messagePreviewer = null)
		{
			this.PageTitle = pageTitle;
			this.InfoText = infoText;
			this.InfoLinkTitle = infoLinkTitle;
			this.InfoLinkUrl = infoLinkUrl;
			this.messagePreviewer = messagePreviewer;
			// This is false when no previewer is passed, and it is set only here, so it stays
			// fixed for the page's lifetime.
			this.CanPreviewMessage = messagePreviewer != null && messagePreviewer.CanGetPreview;

			this.MinSize = minSize;
			this.MaxSize = maxSize;

			this.UpdateSize();

			this.InitializeComponent();

			// The field starts as null, so assigning an empty string raises both notifications
			// after the bindings exist.
			this.TypedPassword = string.Empty;

			Logger.SetPage(nameof(EnterPasswordPage));
			Task.Run(
				async () =>
				{
					// Task.Run runs off the UI thread, so focusing the entry has to be sent back
					// to the main thread.
					await Task.Delay(400);

					MainThread.BeginInvokeOnMainThread(
						() =>
						{
							this.FocusTextBox();
						});
				}).ConfigureAwait(false);
		}

		private void FocusTextBox()
		{
			this.PasswordEntry.Focus();
		}

		private void OkClicked(object sender, EventArgs args)
		{
			var password = this.PasswordEntry.Text;
			// With empty input nothing happens, so the dialog stays open.
			if (!string.IsNullOrEmpty(password))
			{
				this.ReturnWithPassword(password);
			}
		}

		private void CancelClicked(object sender, EventArgs args)
		{
			this.ReturnWithPassword(null);
		}

		private void ReturnWithPassword(string password)
		{
			this.ConfirmedPassword = password;

			this.CloseDialog();
		}
	}
}
