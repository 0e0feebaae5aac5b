/*
 * Hyperlink label renderer that, on Android N and later, registers itself as the native view's
 * hover listener and switches the mouse pointer to the system hand icon while it hovers over the
 * link.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.FastRenderers;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(MorseCode.Views.Hyperlink), typeof(MorseCode.Droid.Renderers.HyperlinkRenderer))]

namespace MorseCode.Droid.Renderers
{
    public class HyperlinkRenderer : Xamarin.Forms.Platform.Android.FastRenderers.LabelRenderer, View.IOnHoverListener
    {
        public HyperlinkRenderer()
        {
        }

        public HyperlinkRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control != null && AreCustomMouseCursorsSupported)
            {
                Control.SetOnHoverListener(this);
            }
        }

        public bool OnHover(View v, MotionEvent e)
        {
            if (AreCustomMouseCursorsSupported)
            {
                v.PointerIcon = PointerIcon.GetSystemIcon(Context, PointerIconType.Hand);
            }

            // Returning false leaves the hover event unconsumed, so default hover handling still
            // runs.
            return false;
        }

        /// <summary>
        /// Pointer icons need API level 24, hence the N check.
        /// </summary>
        private bool AreCustomMouseCursorsSupported => Build.VERSION.SdkInt >= BuildVersionCodes.N;
    }
}
