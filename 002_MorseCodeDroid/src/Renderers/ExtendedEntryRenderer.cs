/*
 * Entry renderer that can keep the soft keyboard closed while still showing text changes. The
 * hide-keyboard flag, gaining focus and becoming invisible drive ShowSoftInputOnFocus and a hide
 * request posted to the main thread. While the flag is on, Text changes bypass the base renderer
 * and are written straight to the native EditText, with the caret moved to the end if it has
 * focus.
 */
using System;
using System.ComponentModel;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using MorseCode.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ExtendedEntry = MorseCode.Views.ExtendedEntry;
using Object = Java.Lang.Object;

[assembly: ExportRenderer(typeof(MorseCode.Views.ExtendedEntry), typeof(MorseCode.Droid.Renderers.ExtendedEntryRenderer))]

namespace MorseCode.Droid.Renderers;

public class ExtendedEntryRenderer : EntryAppCompatRenderer
{
    [Obsolete("This constructor is obsolete as of version 2.5. Please use ExtendedEditorRenderer(Context) instead.")]
    public ExtendedEntryRenderer()
    {
    }

    public ExtendedEntryRenderer(Android.Content.Context context) : base(context)
    {
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // With the flag on, a Text change skips the base renderer and is applied by
        // UpdateTextWithoutShowingKeyboard below; every other property still reaches the base
        // renderer.
        bool skipBase = e.PropertyName == Entry.TextProperty.PropertyName && HideSoftwareKeyboard;
        if (!skipBase)
        {
            base.OnElementPropertyChanged(sender, e);
        }

        if (e.PropertyName == ExtendedEntry.HideSoftwareKeyboardProperty.PropertyName)
        {
            UpdateSoftwareKeyboardVisibility();
        }

        if (e.PropertyName == VisualElement.IsFocusedProperty.PropertyName && Element != null && Element.IsFocused)
        {
            UpdateSoftwareKeyboardVisibility();
        }

        if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName && Element != null && !Element.IsVisible)
        {
            PostHideKeyboard();
        }

        if (e.PropertyName == Entry.TextProperty.PropertyName && HideSoftwareKeyboard)
        {
            UpdateTextWithoutShowingKeyboard();
        }
    }

    private void UpdateTextWithoutShowingKeyboard()
    {
        if (EditText == null || Element == null)
        {
            return;
        }

        // Applies the element's TextTransform, such as uppercase, to the Forms text before
        // comparing.
        string formsText = Element.UpdateFormsText(Element.Text, Element.TextTransform);
        // Equal text is left alone, so the caret and selection stay where they are.
        if (EditText.Text == formsText)
        {
            return;
        }

        EditText.Text = formsText;
        if (EditText.IsFocused)
        {
            // A focused entry gets its caret at the end, e.g. index 4 after writing "ABCD".
            EditText.SetSelection(EditText.Text.Length);
        }
    }

    private bool HideSoftwareKeyboard => ((ExtendedEntry)Element)?.HideSoftwareKeyboard == true;

    private void UpdateSoftwareKeyboardVisibility()
    {
        if (Element == null || Control == null)
        {
            return;
        }

        bool hideSoftwareKeyboard = HideSoftwareKeyboard;
        // Turning off ShowSoftInputOnFocus stops the keyboard opening on focus; an already open
        // keyboard is closed by the posted hide.
        Control.ShowSoftInputOnFocus = !hideSoftwareKeyboard;
        if (hideSoftwareKeyboard)
        {
            PostHideKeyboard();
        }
    }

    private void PlainFocus()
    {
        Control.RequestFocus();
    }

    private void PostHideKeyboard()
    {
        // Runs later on the main thread, so the control and its Java peer are checked again before
        // use.
        Device.BeginInvokeOnMainThread(() =>
        {
            if (Control == null)
            {
                return;
            }

            if (IsObjectDisposed(Control))
            {
                return;
            }

            using InputMethodManager inputMethodManager =
                (InputMethodManager)Control.Context.GetSystemService(Android.Content.Context.InputMethodService);
            // Without a window token the view is not attached and there is no window to hide input
            // for.
            if (Control.WindowToken is { } token && inputMethodManager != null)
            {
                _ = inputMethodManager.HideSoftInputFromWindow(Control.WindowToken, HideSoftInputFlags.None);
            }
        });
    }

    private void PostShowKeyboard()
    {
        Device.BeginInvokeOnMainThread(() =>
        {
            if (Control == null)
            {
                return;
            }

            if (IsObjectDisposed(Control))
            {
                return;
            }

            // Asks the current activity's window, through the compat insets controller, to show
            // the input-method insets.
            var activity = Xamarin.Essentials.Platform.CurrentActivity;
            new WindowInsetsControllerCompat(activity.Window, activity.Window.DecorView)
                .Show(WindowInsetsCompat.Type.Ime());
        });
    }

    private bool IsObjectDisposed(Object obj)
    {
        // A zero handle means the Java peer behind the managed wrapper has been released.
        return obj.Handle == IntPtr.Zero;
    }
}
