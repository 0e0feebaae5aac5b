// Stand-in for the AndroidX bindings (AppCompat, Core, RecyclerView) that 002 uses.
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    /// <summary>
    /// Minimal AndroidX activity, text, search, insets and list types.
    /// </summary>
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
    }

    public class AppCompatAutoCompleteTextView : AutoCompleteTextView
    {
        public AppCompatAutoCompleteTextView(Context context) : base(context) { }
    }

    public class SearchView : ViewGroup
    {
        public SearchView(Context context) : base(context)
        {
            AddView(new LinearLayout(context));
            ((ViewGroup)GetChildAt(0)).AddView(new AppCompatAutoCompleteTextView(context));
        }

        /// <summary>
        /// The submit flag is ignored, where AndroidX submits the query when it is true.
        /// </summary>
        public void SetQuery(string query, bool submit)
        {
            ((TextView)((ViewGroup)GetChildAt(0)).GetChildAt(0)).Text = query;
        }
    }
}

namespace AndroidX.Core.View
{
    public class WindowInsetsControllerCompat : Java.Lang.Object
    {
        public WindowInsetsControllerCompat(Window window, Android.Views.View view) { }

        public void Show(int types) { }
    }

    public class WindowInsetsCompat : Java.Lang.Object
    {
        public static class Type
        {
            public static int Ime() => 8;
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public RecyclerView(Context context) : base(context) { }
    }
}
