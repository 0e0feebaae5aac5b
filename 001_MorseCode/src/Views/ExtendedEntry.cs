/*
 * An entry with a bindable keyboard-hiding flag, a Morse-font switch and two replaceable actions
 * for inserting and deleting text. Each change of the font switch goes to FontTools, which returns
 * the font family. The actions default to appending at the end and removing the last character
 * through InputViewTextEditing.
 */
using System;
using Xamarin.Forms;

namespace MorseCode.Views
{
    public class ExtendedEntry : Entry
    {
        public static readonly BindableProperty HideSoftwareKeyboardProperty =
            BindableProperty.Create(nameof(HideSoftwareKeyboard), typeof(bool), typeof(ExtendedEntry), false);

        public static readonly BindableProperty UseFontForMorseCodeProperty =
            BindableProperty.Create(nameof(UseFontForMorseCode), typeof(bool), typeof(ExtendedEntry), false,
                propertyChanged: (bindable, oldValue, newValue) => ((Entry)bindable).FontFamily = FontTools.GetSuitableFontFamily((bool)newValue));

        public bool HideSoftwareKeyboard
        {
            get => (bool)GetValue(HideSoftwareKeyboardProperty);
            set => SetValue(HideSoftwareKeyboardProperty, value);
        }

        public bool UseFontForMorseCode
        {
            get => (bool)GetValue(UseFontForMorseCodeProperty);
            set => SetValue(UseFontForMorseCodeProperty, value);
        }

        public Action<string> AddTextToCursorPosition { get; set; }

        public Action DeleteCharFromCursorPosition { get; set; }

        public ExtendedEntry()
        {
            // These defaults act on the end of the text, not at a cursor position; assigning new
            // actions replaces them.
            AddTextToCursorPosition = text => InputViewTextEditing.AppendText(this, text);
            DeleteCharFromCursorPosition = () => InputViewTextEditing.DeleteLastChar(this);
        }

        public void FocusWithRespectingSoftKeyboardSettings() => Focus();
    }
}
