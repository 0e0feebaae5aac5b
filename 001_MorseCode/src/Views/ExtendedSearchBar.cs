/*
 * A search bar with a bindable icon colour, defaulting to Color.Default, and two replaceable
 * actions for inserting and deleting text. By default, these append to the end of the text and
 * drop its last character through InputViewTextEditing.
 */
using System;
using Xamarin.Forms;

namespace MorseCode.Views
{
    public class ExtendedSearchBar : SearchBar
    {
        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(ExtendedSearchBar), Color.Default);

        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        public Action<string> AddTextToCursorPosition { get; set; }

        public Action DeleteCharFromCursorPosition { get; set; }

        public ExtendedSearchBar()
        {
            AddTextToCursorPosition = text => InputViewTextEditing.AppendText(this, text);
            DeleteCharFromCursorPosition = () => InputViewTextEditing.DeleteLastChar(this);
        }
    }
}
