/*
 * Editor renderer that lets shared code insert or delete text at the cursor and keep the on-screen
 * keyboard closed. On attach it hands its insert and delete methods to the ExtendedEditor as
 * delegates. Those methods read the native selection, rewrite Element.Text through string helpers
 * and then place the cursor with a clamped SetSelection. Changes to the hide-keyboard flag,
 * gaining focus or becoming invisible decide whether the native control shows soft input on focus
 * and whether a hide request is queued on the main thread.
 */
using System;
using System.ComponentModel;
using Android.Views.InputMethods;
using AndroidX.AppCompat.Widget;
using MorseCode.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ExtendedEditor = MorseCode.Views.ExtendedEditor;
using Object = Java.Lang.Object;

[assembly: ExportRenderer(typeof(MorseCode.Views.ExtendedEditor), typeof(MorseCode.Droid.Renderers.ExtendedEditorRenderer))]

namespace MorseCode.Droid.Renderers;

public class ExtendedEditorRenderer : EditorAppCompatRenderer
{
    [Obsolete("This constructor is obsolete as of version 2.5. Please use ExtendedEditorRenderer(Context) instead.")]
    public ExtendedEditorRenderer()
    {
    }

    public ExtendedEditorRenderer(Android.Content.Context context) : base(context)
    {
    }

    protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
    {
        base.OnElementChanged(e);

        if (e.NewElement is ExtendedEditor element)
        {
            // Each delegate is bound to this renderer, so shared code reaches the native selection
            // through it.
            element.AddTextToCursorPosition = AddTextToCursorPosition;
            element.DeleteCharFromCursorPosition = DeleteCharFromCursorPosition;
        }
    }

    public void AddTextToCursorPosition(string text)
    {
        // With no selection the length is 0, e.g. a caret after "abc" gives start 3 and length 0;
        // otherwise the selected span is passed to the helper.
        int actualStart = Control.SelectionStart;
        int selectionLength = Control.SelectionEnd - Control.SelectionStart;
        var currentText = Element.Text ?? string.Empty;
        (string newText, int newSelectionStart) = currentText.AddStringOnPosition(text, actualStart, selectionLength);
        Element.Text = newText;
        // The cursor is set after the text so it is clamped against the new length.
        SafeSetCursorPosition(newSelectionStart);
    }

    public void DeleteCharFromCursorPosition()
    {
        // A null or empty text has nothing to delete.
        if (string.IsNullOrEmpty(Element.Text))
        {
            return;
        }

        int actualStart = Control.SelectionStart;
        int selectionLength = Control.SelectionEnd - Control.SelectionStart;
        (string newText, int newSelectionStart) =
            Element.Text.RemoveCharacterOnPosition(actualStart, selectionLength);
        Element.Text = newText;
        SafeSetCursorPosition(newSelectionStart);
    }

    public void SafeSetCursorPosition(int position)
    {
        // Does nothing while any of the native or Forms views is missing.
        if (EditText == null || Element == null || Control == null)
        {
            return;
        }

        var newPosition = position;
        // Clamps into 0..text length: -1 becomes 0 and 7 on a 5-character text becomes 5, since
        // SetSelection throws for an index outside the text; if the text is null the comparison is
        // false and no upper clamp applies.
        if (newPosition < 0)
        {
            newPosition = 0;
        }

        if (newPosition > EditText.Text?.Length)
        {
            newPosition = EditText.Text.Length;
        }

        EditText.SetSelection(newPosition);
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);

        // Reapplied when the flag changes and whenever the editor gains focus, the moment the soft
        // input would open.
        if (e.PropertyName == ExtendedEditor.HideSoftwareKeyboardProperty.PropertyName)
        {
            UpdateSoftwareKeyboardVisibility();
        }

        if (e.PropertyName == VisualElement.IsFocusedProperty.PropertyName && Element != null && Element.IsFocused)
        {
            UpdateSoftwareKeyboardVisibility();
        }

        // Hiding the editor also closes any open keyboard.
        if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName && Element != null && !Element.IsVisible)
        {
            PostHideKeyboard();
        }
    }

    private bool HideSoftwareKeyboard => ((ExtendedEditor)Element)?.HideSoftwareKeyboard == true;

    private void UpdateSoftwareKeyboardVisibility()
    {
        if (Element == null || Control == null)
        {
            return;
        }

        bool hideSoftwareKeyboard = HideSoftwareKeyboard;
        // Turning off ShowSoftInputOnFocus stops the keyboard opening on focus; a keyboard already
        // open is closed by the posted hide.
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
        // Queued onto the main thread, so by the time it runs the control may be gone or its Java
        // peer released; both are checked before use.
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
            // Without a window token the view is not attached to a window, so there is no input to
            // hide.
            if (Control.WindowToken is { } token && inputMethodManager != null)
            {
                _ = inputMethodManager.HideSoftInputFromWindow(Control.WindowToken, HideSoftInputFlags.None);
            }
        });
    }

    private bool IsObjectDisposed(Object obj)
    {
        // A zero handle means the Java peer behind the managed wrapper has been released.
        return obj.Handle == IntPtr.Zero;
    }
}
