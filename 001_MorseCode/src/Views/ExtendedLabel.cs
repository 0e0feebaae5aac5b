/*
 * A label with a bindable Morse-font switch. Each change of the flag sets the label's FontFamily
 * to what FontTools returns for the new value; the default false triggers no change.
 */
using Xamarin.Forms;

namespace MorseCode.Views
{
    public class ExtendedLabel : Label
    {
        public static readonly BindableProperty UseFontForMorseCodeProperty =
            BindableProperty.Create(nameof(UseFontForMorseCode), typeof(bool), typeof(ExtendedLabel), false,
                propertyChanged: (bindable, oldValue, newValue) => ((Label)bindable).FontFamily = FontTools.GetSuitableFontFamily((bool)newValue));

        public bool UseFontForMorseCode
        {
            get => (bool)GetValue(UseFontForMorseCodeProperty);
            set => SetValue(UseFontForMorseCodeProperty, value);
        }
    }
}
