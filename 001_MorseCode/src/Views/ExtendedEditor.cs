/*
 * An editor with a bindable flag for hiding the software keyboard and two replaceable actions for
 * inserting and deleting text. By default, the actions append to the end of the text and remove
 * its last character through InputViewTextEditing.
 */
using System;
using Xamarin.Forms;

namespace MorseCode.Views
{
    public class ExtendedEditor : Editor
    {
        public static readonly BindableProperty HideSoftwareKeyboardProperty =
            BindableProperty.Create(nameof(HideSoftwareKeyboard), typeof(bool), typeof(ExtendedEditor), false);

        public bool HideSoftwareKeyboard
        {
            get => (bool)GetValue(HideSoftwareKeyboardProperty);
            set => SetValue(HideSoftwareKeyboardProperty, value);
        }

        public Action<string> AddTextToCursorPosition { get; set; }

        public Action DeleteCharFromCursorPosition { get; set; }

        public ExtendedEditor()
        {
            AddTextToCursorPosition = text => InputViewTextEditing.AppendText(this, text);
            DeleteCharFromCursorPosition = () => InputViewTextEditing.DeleteLastChar(this);
        }
    }
}
