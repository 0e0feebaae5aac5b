/*
 * An image button whose bindable tooltip text is forwarded, on each change, to the button's
 * accessibility help text, so assistive tools can announce it.
 */
using Xamarin.Forms;

namespace MorseCode.Views
{
    public class ImageButtonWithToolTip : ImageButton
    {
        public static readonly BindableProperty ToolTipTextProperty =
            BindableProperty.Create(nameof(ToolTipText), typeof(string), typeof(ImageButtonWithToolTip), null,
                propertyChanged: (bindable, oldValue, newValue) => AutomationProperties.SetHelpText(bindable, (string)newValue));

        public string ToolTipText
        {
            get => (string)GetValue(ToolTipTextProperty);
            set => SetValue(ToolTipTextProperty, value);
        }
    }
}
