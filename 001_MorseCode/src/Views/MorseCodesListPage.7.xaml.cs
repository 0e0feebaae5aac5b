/*
 * Builds a list page whose row template is made in code: each Morse code item is shown as a
 * vertical stack of four labels bound to that item's properties. A helper makes data triggers that
 * restyle a label while the bound item's IsUnofficial is true. The template is put into the page
 * resources once the XAML has loaded.
 */
using MorseCode.Models;
using MorseCode.Services;
using Xamarin.Forms;

namespace MorseCode.Views
{
    public partial class MorseCodesListPage : ContentPage
	{
		public MorseCodesListPage ()
		{
			InitializeComponent();

            // Runs after InitializeComponent, so it replaces any resource the XAML already set
            // under this key.
            Resources["MorseCodeItemTemplate"] = CreateMorseCodeItemTemplate();
        }

        private static DataTemplate CreateMorseCodeItemTemplate()
        {
            // The factory runs each time a row view is created, so every row gets its own labels
            // and triggers.
            return new DataTemplate(() =>
            {
                var codeLabel = new Label { FontAttributes = FontAttributes.Bold };
                codeLabel.SetBinding(Label.TextProperty, nameof(MorseCodeItem.MorseCode));
                codeLabel.SetBinding(AutomationProperties.NameProperty, nameof(MorseCodeItem.MorseCode));

                var signalLabel = new Label();
                signalLabel.SetBinding(Label.TextProperty, nameof(MorseCodeItem.MorseCode));
                signalLabel.SetBinding(AutomationProperties.NameProperty, nameof(MorseCodeItem.MorseCode));
                // While the item is unofficial, the opacity drops from its default of 1.0 to 0.5.
                // It returns to 1.0 when IsUnofficial is no longer true.
                signalLabel.Triggers.Add(CreateUnofficialTrigger(VisualElement.OpacityProperty, 0.5));

                var meaningLabel = new Label();
                meaningLabel.SetBinding(Label.TextProperty, nameof(MorseCodeItem.MeaningForPresentation));

                var mnemonicsLabel = new Label();
                mnemonicsLabel.SetBinding(Label.TextProperty, nameof(MorseCodeItem.Mnemonics));
                mnemonicsLabel.Triggers.Add(CreateUnofficialTrigger(Label.FontAttributesProperty, FontAttributes.Italic));
                mnemonicsLabel.SetBinding(AutomationProperties.HelpTextProperty, nameof(MorseCodeItem.Mnemonics));
                meaningLabel.Triggers.Add(CreateUnofficialTrigger(Label.FontAttributesProperty, FontAttributes.Italic));

                return new StackLayout
                {
                    Children = { codeLabel, signalLabel, meaningLabel, mnemonicsLabel }
                };
            });
        }

        /// <summary>
        /// Every trigger compares the row's IsUnofficial binding with true and applies one setter.
        /// </summary>
        private static DataTrigger CreateUnofficialTrigger(BindableProperty property, object value)
        {
            var trigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding(nameof(MorseCodeItem.IsUnofficial)),
                Value = true
            };
            // The value is passed through unconverted, so it must match the property's type, such
            // as a double for Opacity.
            trigger.Setters.Add(new Setter { Property = property, Value = value });
            return trigger;
        }
    }
}
