/*
 * A popup sized from the window by UpdateSize; CloseDialog runs a subclass hook to free resources,
 * then dismisses with a null result.
 */
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace MorseCode.Views
{
    /// <summary>
    /// A popup sized to most of the window, kept between MinSize and MaxSize.
    /// </summary>
    public class DefaultPopup : Popup<object>
    {
        public Size MinSize { get; set; }

        public Size MaxSize { get; set; }

        public void UpdateSize()
        {
            // Each side is 90% of the window, raised to MinSize and then capped at MaxSize: a
            // 1000-wide window with a minimum of 300 and a maximum of 500 gives 500.
            Size = new Size(
                Math.Min(MaxSize.Width, Math.Max(MinSize.Width, PlatformHelper.WindowWidth * 0.9)),
                Math.Min(MaxSize.Height, Math.Max(MinSize.Height, PlatformHelper.WindowHeight * 0.9)));
        }

        public void CloseDialog()
        {
            ReleaseResourcesBeforeClosingDialog();
            Dismiss(null);
        }

        protected virtual void ReleaseResourcesBeforeClosingDialog()
        {
        }
    }
}
