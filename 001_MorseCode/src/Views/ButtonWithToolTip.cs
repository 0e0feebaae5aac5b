/*
 * A button with a bindable tooltip and a Morse-font switch. Each property's change callback
 * forwards the new value: the tooltip becomes the accessibility help text, and the flag goes to
 * FontTools, which picks the font family.
 */
using Xamarin.Forms;

namespace MorseCode.Views
{
    public class ButtonWithToolTip : Button
    {
        public static readonly BindableProperty TooltipProperty =
            BindableProperty.Create(nameof(Tooltip), typeof(string), typeof(ButtonWithToolTip), null,
                propertyChanged: (bindable, oldValue, newValue) => AutomationProperties.SetHelpText(bindable, (string)newValue));

        /// <summary>
        /// Change callbacks run only when the value actually changes, so the default false leaves
        /// FontFamily untouched.
        /// </summary>
        public static readonly BindableProperty UseFontForMorseCodeProperty =
            BindableProperty.Create(nameof(UseFontForMorseCode), typeof(bool), typeof(ButtonWithToolTip), false,
                propertyChanged: (bindable, oldValue, newValue) => ((Button)bindable).FontFamily = FontTools.GetSuitableFontFamily((bool)newValue));

        public string Tooltip
        {
            get => (string)GetValue(TooltipProperty);
            set => SetValue(TooltipProperty, value);
        }

        public bool UseFontForMorseCode
        {
            get => (bool)GetValue(UseFontForMorseCodeProperty);
            set => SetValue(UseFontForMorseCodeProperty, value);
        }
    }
}
