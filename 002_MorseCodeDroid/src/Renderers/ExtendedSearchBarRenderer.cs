/*
 * Search bar renderer that exposes cursor-based insert and delete to shared code and tints the
 * search icon. On attach it hands its two edit methods to the ExtendedSearchBar and applies
 * IconColor, which is reapplied whenever that property changes. The native control is a container,
 * so the edit methods find the inner AppCompatAutoCompleteTextView by a recursive child search.
 * They read the selection there, rewrite Element.Text via string helpers, and set the cursor with
 * a clamped SetSelection.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using MorseCode.Services;
using MorseCode.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ExtendedSearchBar = MorseCode.Views.ExtendedSearchBar;

[assembly: ExportRenderer(typeof(MorseCode.Views.ExtendedSearchBar), typeof(MorseCode.Droid.Renderers.ExtendedSearchBarRenderer))]

namespace MorseCode.Droid.Renderers;

public class ExtendedSearchBarRenderer : SearchBarAppCompatRenderer
{
    [Obsolete("This constructor is obsolete as of version 2.5. Please use ExtendedEditorRenderer(Context) instead.")]
    public ExtendedSearchBarRenderer()
    {
    }

    public ExtendedSearchBarRenderer(Context context) : base(context)
    {
    }

    protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
    {
        // A failure in base initialisation is logged together with the placeholder and not
        // rethrown, so the delegates and icon colour below are still applied.
        try
        {
            base.OnElementChanged(e);
        }
        catch (Exception ex)
        {
            var placeholder = ((ExtendedSearchBar)e.NewElement)?.Placeholder;
            Logger.LogError($"Error initializing ExtendedSearchBar with the placeholder '{placeholder}'", ex);
        }

        if (e.NewElement != null)
        {
            var element = e.NewElement as ExtendedSearchBar;
            element.AddTextToCursorPosition = AddTextToCursorPosition;
            element.DeleteCharFromCursorPosition = DeleteCharFromCursorPosition;
            UpdateIconColor(element);
        }
    }

    protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);

        if (e.PropertyName == ExtendedSearchBar.IconColorProperty.PropertyName)
        {
            UpdateIconColor(Element as ExtendedSearchBar);
        }
    }

    private void UpdateIconColor(ExtendedSearchBar extendedSearchBar)
    {
        if (extendedSearchBar == null)
        {
            return;
        }

        var color = extendedSearchBar.IconColor;
        // Looks up the platform search icon by resource name inside the native control; if it is
        // not found or is not an ImageView, nothing is tinted.
        Android.Views.View resourceImg = Control?.FindViewById(Context.Resources.GetIdentifier("android:id/search_mag_icon", null, null));
        if (resourceImg is ImageView imageView)
        {
            // ToAndroid converts the Forms colour to a native one for the colour filter.
            imageView.SetColorFilter(color.ToAndroid());
        }
    }

    public void AddTextToCursorPosition(string text)
    {
        // Without a native control there is no inner text view to read the selection from.
        if (Control == null)
        {
            return;
        }

        var editText = GetEditText();

        // The selection comes from the inner text view, not the container control.
        int actualStart = editText.SelectionStart;
        
        int selectionLength = editText.SelectionEnd - editText.SelectionStart;

        var currentText = Element.Text ?? string.Empty;
        (string newText, int newSelectionStart) = currentText.AddStringOnPosition(text, actualStart, selectionLength);
        Element.Text = newText;

        // The cursor is set after the text is replaced, so it is clamped to the new length.
        SafeSetCursorPosition(editText, newSelectionStart);
    }

    public void DeleteCharFromCursorPosition()
    {
        if (Control == null)
        {
            return;
        }
        
        // A null or empty text has nothing to delete.
        if (string.IsNullOrEmpty(Element.Text))
        {
            return;
        }

        var editText = GetEditText();

        int actualStart = editText.SelectionStart;
        int selectionLength = editText.SelectionEnd - editText.SelectionStart;
        (string newText, int newSelectionStart) =
            Element.Text.RemoveCharacterOnPosition(actualStart, selectionLength);
        Element.Text = newText;

        SafeSetCursorPosition(editText, newSelectionStart);
    }

    public void SafeSetCursorPosition(AppCompatAutoCompleteTextView editText, int position)
    {
        if (editText == null || Element == null || Control == null)
        {
            return;
        }

        var newPosition = position;
        // Clamps into 0..text length: -2 becomes 0 and 9 on a 6-character text becomes 6; a null
        // text skips the upper clamp.
        if (newPosition < 0)
        {
            newPosition = 0;
        }

        if (newPosition > editText.Text?.Length)
        {
            newPosition = editText.Text.Length;
        }

        editText.SetSelection(newPosition);
    }

    /// <summary>
    /// this retrieves the text control element for the search bar, from it we can retrieve the cursor position.
    /// </summary>
    /// <returns> A TextView Control element </returns>
    private AppCompatAutoCompleteTextView GetEditText()
    {
        // Takes the first match in depth-first child order, or null when there is none.
        return Control.GetChildrenOfType<AppCompatAutoCompleteTextView>().FirstOrDefault();
    }
}
