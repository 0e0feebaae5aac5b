using System;
using Android.Views;

namespace MorseCode.Droid.Renderers;

/// <summary>
/// Reports horizontal flings: a fling that moves further sideways than up or down, over the distance
/// and speed thresholds, raises OnSwipeLeft or OnSwipeRight.
/// </summary>
public class CustomGestureListener : GestureDetector.SimpleOnGestureListener
{
    private const int SwipeThreshold = 100;
    private const int SwipeVelocityThreshold = 100;

    public event EventHandler OnSwipeLeft;
    public event EventHandler OnSwipeRight;

    public override bool OnDown(MotionEvent e) => true;

    public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
    {
        if (e1 == null || e2 == null)
            return false;

        float diffX = e2.GetX() - e1.GetX();
        float diffY = e2.GetY() - e1.GetY();
        if (Math.Abs(diffX) <= Math.Abs(diffY) || Math.Abs(diffX) <= SwipeThreshold || Math.Abs(velocityX) <= SwipeVelocityThreshold)
            return false;

        if (diffX > 0)
            OnSwipeRight?.Invoke(this, EventArgs.Empty);
        else
            OnSwipeLeft?.Invoke(this, EventArgs.Empty);
        return true;
    }
}
