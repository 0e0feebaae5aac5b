/*
 * Lets a Forms collection view react to horizontal swipes. Every touch is fed to a gesture
 * detector built around a listener that raises swipe events. OnElementChanged forwards those
 * events to the attached view's OnSwipeRight and OnSwipeLeft methods. The listener and detector
 * are created once in the constructor and kept for the renderer's lifetime.
 */
using System;
using Android.Content;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using ItemsView = Xamarin.Forms.ItemsView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(MorseCode.Views.CollectionViewWithHorizontalSwipe), typeof(MorseCode.Droid.Renderers.CollectionViewWithHorizontalSwipeRenderer))]

namespace MorseCode.Droid.Renderers;

public class CollectionViewWithHorizontalSwipeRenderer : CollectionViewRenderer
{
    private readonly CustomGestureListener _listener;
    private readonly GestureDetector _detector;

    public CollectionViewWithHorizontalSwipeRenderer(Context context) : base(context)
    {
        _listener = new CustomGestureListener();
        _detector = new GestureDetector(context, _listener);
    }

    public override bool DispatchTouchEvent(MotionEvent e)
    {
        if (_detector != null)
        {
            // The detector sees the event first, then normal dispatch still runs so the collection
            // view processes it too; that result is discarded and true is returned so the rest of
            // the gesture keeps arriving here.
            _detector.OnTouchEvent(e);
            _ = base.DispatchTouchEvent(e);

            return true;
        }

        return base.DispatchTouchEvent(e);
    }

    public override bool OnTouchEvent(MotionEvent ev)
    {
        base.OnTouchEvent(ev);

        return _detector != null && _detector.OnTouchEvent(ev);
    }

    protected override void OnElementChanged(ElementChangedEventArgs<ItemsView> elementChangedEvent)
    {
        base.OnElementChanged(elementChangedEvent);

        // Unsubscribes when the renderer loses its element and subscribes when it gets its first
        // one; a switch between two elements runs neither branch and keeps the existing
        // subscription.
        if (elementChangedEvent.NewElement == null)
        {
            _listener.OnSwipeRight -= HandleOnSwipeRight;
            _listener.OnSwipeLeft -= HandleOnSwipeLeft;
        }

        if (elementChangedEvent.OldElement == null)
        {
            _listener.OnSwipeRight += HandleOnSwipeRight;
            _listener.OnSwipeLeft += HandleOnSwipeLeft;
        }
        
        // The handlers read Element at call time, so a swipe reaches whichever view is attached
        // then.
        void HandleOnSwipeRight(object sender, EventArgs e)
            => ((Views.CollectionViewWithHorizontalSwipe)Element).OnSwipeRight();

        void HandleOnSwipeLeft(object sender, EventArgs e)
            => ((Views.CollectionViewWithHorizontalSwipe)Element).OnSwipeLeft();
    }
}
