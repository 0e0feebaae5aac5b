/*
 * A collection view with swipe-left and swipe-right events, raised by the two On methods, which do
 * nothing when no handler is attached.
 */
using System;
using Xamarin.Forms;

namespace MorseCode.Views
{
    public class CollectionViewWithHorizontalSwipe : CollectionView
    {
        public event EventHandler SwipeLeft;

        public event EventHandler SwipeRight;

        public void OnSwipeLeft() => SwipeLeft?.Invoke(this, EventArgs.Empty);

        public void OnSwipeRight() => SwipeRight?.Invoke(this, EventArgs.Empty);
    }
}
