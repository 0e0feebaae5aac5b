/*
 * Builds the custom speed editor form in code. Each timing value gets a caption and a numeric
 * entry whose text is bound to a view-model property. Red error labels show only while their bound
 * flag is true. Binding paths are property names resolved against the page's BindingContext.
 */
using MorseCode.ViewModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MorseCode.Views.Settings
{
    public partial class CustomSpeedEditorPage : ContentPage
    {
        public CustomSpeedEditorPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var layout = new StackLayout { Padding = new Thickness(20) };

            AddSpeedEntry(layout, "Dot",
                nameof(CustomSpeedEditorViewModel.CustomSpeedDot),
                nameof(CustomSpeedEditorViewModel.CustomSpeedDotIsInvalid));
            AddSpeedEntry(layout, "Dash",
                nameof(CustomSpeedEditorViewModel.CustomSpeedDash),
                nameof(CustomSpeedEditorViewModel.CustomSpeedDashIsInvalid));
            AddErrorLabel(layout, "The dot or dash value is invalid.",
                nameof(CustomSpeedEditorViewModel.DotOrDashCustomSpeedValueIsInvalid));
            AddErrorLabel(layout, "The dash must be longer than the dot.",
                nameof(CustomSpeedEditorViewModel.DotAndDashCustomSpeedValueIsInconsistentAndNotInvalid));

            AddSpeedEntry(layout, "Gap between symbols",
                nameof(CustomSpeedEditorViewModel.CustomSpeedSymbolSeparator),
                nameof(CustomSpeedEditorViewModel.CustomSpeedSymbolSeparatorIsInvalid));
            AddSpeedEntry(layout, "Gap between letters",
                nameof(CustomSpeedEditorViewModel.CustomSpeedLettersSeparator),
                nameof(CustomSpeedEditorViewModel.CustomSpeedLetterSeparatorIsInvalid));
            AddSpeedEntry(layout, "Gap between words",
                nameof(CustomSpeedEditorViewModel.CustomSpeedWordsSeparator),
                nameof(CustomSpeedEditorViewModel.CustomSpeedWordsSeparatorIsInvalid));
            AddErrorLabel(layout, "A gap value is invalid.",
                nameof(CustomSpeedEditorViewModel.GapsCustomSpeedValueIsInvalid));
            AddErrorLabel(layout, "The gaps must grow from symbols to letters to words.",
                nameof(CustomSpeedEditorViewModel.GapsCustomSpeedValueIsInconsistentAndNotInvalid));

            AddErrorLabel(layout, "At least one value is invalid.",
                nameof(CustomSpeedEditorViewModel.AtOneLeastCustomSpeedValueIsInvalid));

            Content = new ScrollView { Content = layout };
        }

        private static void AddSpeedEntry(StackLayout layout, string caption, string valuePath, string isInvalidPath)
        {
            layout.Children.Add(new Label { Text = caption });

            var validation = new NumericValidationBehavior();
            validation.SetBinding(ValidationBehavior.IsNotValidProperty, isInvalidPath);

            var entry = new Entry { Keyboard = Keyboard.Numeric };
            // TwoWay, so typed text reaches the view model and its changes refill the entry.
            entry.SetBinding(Entry.TextProperty, valuePath, BindingMode.TwoWay);
            entry.Behaviors.Add(validation);
            layout.Children.Add(entry);
        }

        private static void AddErrorLabel(StackLayout layout, string text, string isVisiblePath)
        {
            var label = new Label { Text = text, TextColor = Color.Red };
            // IsVisibleProperty is VisualElement's static property, so it applies to the label.
            label.SetBinding(IsVisibleProperty, isVisiblePath);
            layout.Children.Add(label);
        }
    }
}
