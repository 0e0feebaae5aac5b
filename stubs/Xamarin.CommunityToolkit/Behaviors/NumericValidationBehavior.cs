// Stand-in for Xamarin.CommunityToolkit.Behaviors.NumericValidationBehavior (package not served here):
// checks that the text is a number within the limits and the allowed decimal places, styles the view
// with ValidStyle/InvalidStyle and reports the outcome through IsNotValid.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    [Flags]
    public enum ValidationFlags
    {
        None = 0,
        /// <summary>
        /// This stub defines only ValidateOnValueChanging, unlike the toolkit, which also has flags
        /// for attaching, focusing and unfocusing.
        /// </summary>
        ValidateOnValueChanging = 8,
    }

    public class NumericValidationBehavior : Behavior<InputView>
    {
        public static readonly BindableProperty IsNotValidProperty =
            BindableProperty.Create(nameof(IsNotValid), typeof(bool), typeof(NumericValidationBehavior), false, BindingMode.OneWayToSource);

        public bool IsNotValid
        {
            get => (bool)GetValue(IsNotValidProperty);
            set => SetValue(IsNotValidProperty, value);
        }

        public Style ValidStyle { get; set; }

        public Style InvalidStyle { get; set; }

        public ValidationFlags Flags { get; set; }

        public double MinimumValue { get; set; } = double.NegativeInfinity;

        public double MaximumValue { get; set; } = double.PositiveInfinity;

        public double MaximumDecimalPlaces { get; set; } = double.PositiveInfinity;

        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: bindable));
            bindable.TextChanged += OnTextChanged;
            Validate(bindable);
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            RemoveBinding(BindingContextProperty);
            base.OnDetachingFrom(bindable);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Only a text change with that flag set triggers a check after attaching; no focus or
            // unfocus event triggers one in this stub.
            if (Flags.HasFlag(ValidationFlags.ValidateOnValueChanging))
            {
                Validate((InputView)sender);
            }
        }

        private void Validate(InputView view)
        {
            var text = view.Text ?? string.Empty;
            var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var separatorIndex = text.IndexOf(separator, StringComparison.Ordinal);
            var decimalPlaces = separatorIndex < 0 ? 0 : text.Length - separatorIndex - separator.Length;

            var isValid = double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out var value)
                && value >= MinimumValue && value <= MaximumValue && decimalPlaces <= MaximumDecimalPlaces;

            IsNotValid = !isValid;
            var style = isValid ? ValidStyle : InvalidStyle;
            if (style != null)
            {
                view.Style = style;
            }
        }
    }
}
