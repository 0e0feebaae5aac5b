// Stand-in for Android.Views, Android.Views.InputMethods and Android.Widget of Mono.Android: a plain view tree
// with click and long-click events, touches and a gesture detector that reports a fling from a down/up pair,
// text fields with a selection, and toasts printed as "[toast] text".
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.StandIn;

namespace Android.Views
{
    /// <summary>
    /// Imitates Android views and widgets in memory: events fire only through PerformClick,
    /// PerformLongClick and touch dispatch, nothing is drawn, and toasts go to Phone.Print.
    /// </summary>
    public enum LayoutDirection { Ltr = 0, Rtl = 1 }

    public enum PointerIconType { Hand = 1002 }

    public enum MotionEventActions { Down = 0, Up = 1 }

    public class View : Java.Lang.Object
    {
        public View() : this(App.Application.Context) { }

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public bool Clickable { get; set; }

        public bool LongClickable { get; set; }

        public event EventHandler Click;

        public event EventHandler<LongClickEventArgs> LongClick;

        public IBinder WindowToken => null;

        public bool IsFocused { get; private set; }

        public LayoutDirection LayoutDirection { get; set; }

        public PointerIcon PointerIcon { get; set; }

        public bool RequestFocus() => IsFocused = true;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public bool PerformLongClick()
        {
            var args = new LongClickEventArgs(true);
            LongClick?.Invoke(this, args);
            return LongClick != null && args.Handled;
        }

        /// <summary>
        /// Always null in this stub, whereas Android searches the view tree for the id.
        /// </summary>
        public View FindViewById(int id) => null;

        /// <summary>
        /// The listener is dropped, so hover events never reach it in this stub.
        /// </summary>
        public void SetOnHoverListener(IOnHoverListener listener) { }

        public virtual bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public interface IOnHoverListener
        {
            bool OnHover(View v, MotionEvent e);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup() { }

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => children[index];

        public void AddView(View child) => children.Add(child);
    }

    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new ViewGroup();
    }

    public class Surface : Java.Lang.Object
    {
    }

    public class PointerIcon : Java.Lang.Object
    {
        public static PointerIcon GetSystemIcon(Context context, PointerIconType type) => new PointerIcon();
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action, float x, float y, long eventTime)
        {
            Action = action;
            X = x;
            Y = y;
            EventTime = eventTime;
        }

        public MotionEventActions Action { get; }

        public long EventTime { get; }

        private float X { get; }
        private float Y { get; }

        public float GetX() => X;

        public float GetY() => Y;
    }

    public class GestureDetector : Java.Lang.Object
    {
        /// <summary>
        /// Velocity comes from the down and up events alone, in pixels per second, against this
        /// fixed 50 rather than Android's ViewConfiguration value: down at x 0, time 1000 and up at
        /// x 30, time 1500 gives 0.5 s and 60, a fling.
        /// </summary>
        private const float MinimumFlingVelocity = 50;

        private readonly IOnGestureListener listener;
        private MotionEvent down;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            this.listener = listener;
        }

        public bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                down = e;
                return listener.OnDown(e);
            }
            var start = down;
            down = null;
            if (start == null || e.EventTime <= start.EventTime)
                return false;
            float seconds = (e.EventTime - start.EventTime) / 1000f;
            float velocityX = (e.GetX() - start.GetX()) / seconds;
            float velocityY = (e.GetY() - start.GetY()) / seconds;
            if (Math.Abs(velocityX) < MinimumFlingVelocity && Math.Abs(velocityY) < MinimumFlingVelocity)
                return false;
            return listener.OnFling(start, e, velocityX, velocityY);
        }

        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;

            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Always false, and nothing changes here; Android returns true when it hid the keyboard.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Phone.Print($"[toast] {text}");
    }

    public class TextView : View
    {
        private string text = "";

        public TextView() { }

        public TextView(Context context) : base(context) { }

        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                SelectionStart = SelectionEnd = text.Length;
            }
        }

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        public bool ShowSoftInputOnFocus { get; set; } = true;

        /// <summary>
        /// No bounds check here; Android's EditText throws IndexOutOfBoundsException for a
        /// selection outside the text.
        /// </summary>
        public void SetSelection(int start, int stop)
        {
            SelectionStart = start;
            SelectionEnd = stop;
        }

        public void SetSelection(int index) => SetSelection(index, index);
    }

    public class EditText : TextView
    {
        public EditText() { }

        public EditText(Context context) : base(context) { }
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView() { }

        public AutoCompleteTextView(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public void SetColorFilter(Graphics.Color color) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout() { }

        public LinearLayout(Context context) : base(context) { }
    }
}
