/*
 * Builds the shell flyout header: a fixed-height frame with a diagonal gradient and a centred
 * program-name label, stacked above a thin gradient strip that shows only in the light theme.
 * Every colour is read through GetColor from paired Light/Dark resource keys and bound with
 * SetAppThemeColor, so the header follows theme changes without being rebuilt.
 */
using MorseCode.Resources;
using MorseCode.Views.About;
using MorseCode.Views.Settings;
using Xamarin.Forms;

namespace MorseCode
{
    public partial class AppShell : Shell
    {
        private View CreateFlyoutHeader()
        {
            // From (0.5, 0) to (1, 1) the gradient runs from the top centre to the bottom-right
            // corner; with stops at 0.4 and 1 the first colour stays solid for the first 40% of
            // that path before blending.
            var headerBackground = new LinearGradientBrush
            {
                StartPoint = new Point(0.5, 0),
                EndPoint = new Point(1, 1)
            };
            var headerStart = new GradientStop();
            headerStart.SetAppThemeColor(GradientStop.ColorProperty,
                GetColor("ShellMenuHeaderBackgroundColorLight"),
                GetColor("ShellMenuHeaderBackgroundColorDark"));
            headerStart.Offset = 0.4f;
            headerBackground.GradientStops.Add(headerStart);
            var headerEnd = new GradientStop();
            headerEnd.SetAppThemeColor(GradientStop.ColorProperty,
                GetColor("ShellMenuHeaderBackgroundColor2Light"),
                GetColor("ShellMenuHeaderBackgroundColor2Dark"));
            headerEnd.Offset = 1f;
            headerBackground.GradientStops.Add(headerEnd);

            var title = new Label
            {
                Text = Strings.ProgramName,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            title.SetAppThemeColor(Label.TextColorProperty,
                GetColor("ShellMenuHeaderTextColorLight"),
                GetColor("ShellMenuHeaderTextColorDark"));

            var header = new Frame
            {
                HeightRequest = 80,
                CornerRadius = 0,
                Background = headerBackground,
                Content = title
            };

            var shadow = new BoxView
            {
                HeightRequest = 10
            };
            // With true for light and false for dark, the shadow strip is hidden in the dark
            // theme.
            shadow.SetOnAppTheme(VisualElement.IsVisibleProperty, true, false);

            // A vertical gradient from the shadow colour to the menu background makes the 10-unit
            // strip fade into the menu below it.
            var shadowBackground = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1)
            };
            var shadowStart = new GradientStop();
            shadowStart.SetAppThemeColor(GradientStop.ColorProperty,
                GetColor("ShellMenuHeaderShaddowColorLight"),
                GetColor("ShellMenuHeaderShaddowColorDark"));
            shadowStart.Offset = 0.1f;
            shadowBackground.GradientStops.Add(shadowStart);
            var shadowEnd = new GradientStop();
            shadowEnd.SetAppThemeColor(GradientStop.ColorProperty,
                GetColor("ShellMenuBackgroundColorLight"),
                GetColor("ShellMenuBackgroundColorDark"));
            shadowEnd.Offset = 1f;
            shadowBackground.GradientStops.Add(shadowEnd);
            shadow.Background = shadowBackground;

            // Spacing 0 keeps the shadow directly against the bottom edge of the header.
            return new StackLayout
            {
                Spacing = 0,
                Children = { header, shadow }
            };
        }

        private Color GetColor(string key)
        {
            // The shell's own resources take priority, and the application dictionary is consulted
            // only when the shell has none or lacks the key; in both cases the stored value must
            // be a Color for the cast to succeed.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }
    }
}
