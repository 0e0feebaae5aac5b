/*
 * Frame-based dialog whose Title, OkButtonText and Body properties read and write named child
 * controls directly, with border and background colours that follow the light or dark app theme,
 * and which raises OkButtonClicked when its OK handler runs.
 */
using MorseCode.Resources;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace MorseCode.Views
{
	[ContentProperty(nameof(Body))]
	public partial class PopupDialog : Frame
	{
		public event EventHandler OkButtonClicked;
		public PopupDialog()
		{
			// Must run first, since the properties below use the child controls it creates.
			InitializeComponent();
			// First colour applies in the light theme, second in the dark theme.
			this.SetAppThemeColor(BorderColorProperty, Color.Black, Color.White);
			this.SetAppThemeColor(BackgroundColorProperty, Color.Silver, Color.FromRgb(52, 52, 52));
		}
		private void OkClicked(object sender, EventArgs e)
		{
			// Subscribers receive the dialog, not the button, as sender; with none attached
			// nothing happens.
			OkButtonClicked?.Invoke(this, EventArgs.Empty);
		}
		public string Title
		{
			get
			{
				return dialogTitle.Text;
			}
			set
			{
				dialogTitle.Text = value;
			}
		}
		public string OkButtonText
		{
			get
			{
				return buttonOk.Text;
			}
			set
			{
				buttonOk.Text = value;
			}
		}
		public View Body
		{
			get
			{
				return dialogContent.Content;
			}
			set
			{
				dialogContent.Content = value;
			}
		}
	}
}
