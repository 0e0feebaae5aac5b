/*
 * A sortable column header control with a bindable title, a selected flag and a descending flag.
 * Its order icon is set once at construction and again whenever Descending changes. The icon
 * depends on the platform: Android gets an image file and Windows gets a font glyph, each
 * registered with separate light and dark theme values. The click handler re-raises the click as
 * Clicked, with this header as the sender.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderableColumnHeader
    {
        public static readonly Xamarin.Forms.BindableProperty TitleProperty =
            Xamarin.Forms.BindableProperty.Create(
                nameof(Title),
                typeof(string),
                typeof(OrderableColumnHeader));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly Xamarin.Forms.BindableProperty SelectedProperty =
            Xamarin.Forms.BindableProperty.Create(
                nameof(Selected),
                typeof(bool),
                typeof(OrderableColumnHeader),
                false);

        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        /// <summary>
        /// Only this property has a change callback. Changing Descending refreshes the icon, while
        /// changes to Title or Selected leave the icon untouched.
        /// </summary>
        public static readonly Xamarin.Forms.BindableProperty DescendingProperty =
            Xamarin.Forms.BindableProperty.Create(
                nameof(Descending),
                typeof(bool),
                typeof(OrderableColumnHeader),
                false,
                propertyChanged: (bindable, oldValue, newValue) => ((OrderableColumnHeader)bindable).UpdateOrderingIcon());

        public bool Descending
        {
            get { return (bool)GetValue(DescendingProperty); }
            set { SetValue(DescendingProperty, value); }
        }


        public event EventHandler Clicked;

        public OrderableColumnHeader()
        {
            InitializeComponent();

            // Runs after InitializeComponent because orderIcon must already exist. The change
            // callback does not fire for the default false value, so without this call the icon
            // would start unset.
            UpdateOrderingIcon();
        }

        private void UpdateOrderingIcon()
        {
            // Each direction maps to one pair of values, an Android image file name and a Windows
            // glyph, both passed on together.
            if (Descending)
            {
                SetOrderingIcon("baseline_expand_less_18", "\U0000E70E");
            }
            else
            {
                SetOrderingIcon("baseline_expand_more_18", "\U0000E70D");
            }
        }

        private void SetOrderingIcon(string androidImageFileName, string uwpGlyph)
        {
            if (PlatformHelper.IsAndroid)
            {
                // Both theme sources point at the same file, so on Android the theme does not
                // change which image is shown.
                Xamarin.Forms.FileImageSource androidDarkThemeImage = new Xamarin.Forms.FileImageSource()
                {
                    File = androidImageFileName,
                };

                Xamarin.Forms.FileImageSource androidLightThemeImage = new Xamarin.Forms.FileImageSource()
                {
                    File = androidImageFileName,
                };

                orderIcon.SetOnAppTheme(Xamarin.Forms.Image.SourceProperty, androidLightThemeImage, androidDarkThemeImage);
            }
            else if (PlatformHelper.IsWindows)
            {
                // The glyph is drawn black at size 12 for the light theme and white for the dark
                // theme. On a platform that is neither Android nor Windows, the icon is left as it
                // was.
                Xamarin.Forms.FontImageSource uwpLightThemeIcon = new Xamarin.Forms.FontImageSource()
                {
                    FontFamily = "Segoe MDL2 Assets",
                    Glyph = uwpGlyph,
                    Color = Xamarin.Forms.Color.Black,
                    Size = 12,
                };

                Xamarin.Forms.FontImageSource uwpDarkThemeIcon = new Xamarin.Forms.FontImageSource()
                {
                    FontFamily = "Segoe MDL2 Assets",
                    Glyph = uwpGlyph,
                    Color = Xamarin.Forms.Color.White,
                    Size = 12,
                };

                orderIcon.SetOnAppTheme(Xamarin.Forms.Image.SourceProperty, uwpLightThemeIcon, uwpDarkThemeIcon);
            }
        }

        private void CallOrderButtonClicked(object sender, EventArgs e)
        {
            // The null-conditional call skips raising when nothing has subscribed. The incoming
            // event args are passed through unchanged.
            Clicked?.Invoke(this, e);
        }
    }
}
