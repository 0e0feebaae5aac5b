using Xamarin.Forms;

namespace MorseCode.Views
{
    /// <summary>
    /// A bar filled green for the share of correct answers and red for the rest; grey while there is no rate.
    /// </summary>
    public class CorrectItemsGraph : ContentView
    {
        public static readonly BindableProperty SuccessRateProperty =
            BindableProperty.Create(nameof(SuccessRate), typeof(double?), typeof(CorrectItemsGraph), null,
                propertyChanged: (bindable, oldValue, newValue) => ((CorrectItemsGraph)bindable).UpdateBar());

        public static readonly BindableProperty GradientsEnabledProperty =
            BindableProperty.Create(nameof(GradientsEnabled), typeof(bool), typeof(CorrectItemsGraph), false,
                propertyChanged: (bindable, oldValue, newValue) => ((CorrectItemsGraph)bindable).UpdateBar());

        private readonly BoxView bar = new BoxView { Color = Color.LightGray };

        public double? SuccessRate
        {
            get => (double?)GetValue(SuccessRateProperty);
            set => SetValue(SuccessRateProperty, value);
        }

        public bool GradientsEnabled
        {
            get => (bool)GetValue(GradientsEnabledProperty);
            set => SetValue(GradientsEnabledProperty, value);
        }

        public CorrectItemsGraph()
        {
            Content = bar;
        }

        private void UpdateBar()
        {
            if (SuccessRate is not double rate)
            {
                bar.Background = null;
                return;
            }

            // With gradients the colours blend over a tenth of the bar around the boundary.
            float blend = GradientsEnabled ? 0.05f : 0f;
            bar.Background = new LinearGradientBrush(
                new GradientStopCollection
                {
                    new GradientStop(Color.Green, (float)rate - blend),
                    new GradientStop(Color.Red, (float)rate + blend),
                },
                new Point(0, 0),
                new Point(1, 0));
        }
    }
}
