/*
 * A frame that slides down into view from above its own top edge and back up again, showing a
 * settable title above arbitrary body content; it binds to itself so its own markup can reach the
 * close command.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views
{
    [ContentProperty(nameof(Body))]
    public partial class TopPopupDialog : Frame
    {
        private const int PopupWindowAnimationDuration = 300;

        public string Title
        {
            get => dialogTitle.Text;
            set => dialogTitle.Text = value;
        }

        public View Body
        {
            get => dialogContent.Content;
            set => dialogContent.Content = value;
        }

        /// <summary>
        /// A new Command is created on each read, and it starts the close slide without waiting for
        /// it.
        /// </summary>
        public ICommand ClosePopupWindowCommand => new Command(() => ClosePopupWindow());

        public TopPopupDialog()
        {
            InitializeComponent();

            BindingContext = this;
        }

        public void OpenPopupWindow()
        {
            // Starting one full height above means the slide begins just off its top; if Height is
            // still zero, the frame simply appears in place.
            TranslationY = -Height;
            IsVisible = true;
            // The animation is not awaited, so this returns while the frame is still moving.
            this.TranslateTo(0, 0, PopupWindowAnimationDuration, Easing.Linear);
        }

        public async void ClosePopupWindow()
        {
            await this.TranslateTo(0, -Height, PopupWindowAnimationDuration, Easing.Linear);
            // Hiding only after the await lets the upward slide be seen before the frame
            // disappears.
            IsVisible = false;
        }
    }
}
