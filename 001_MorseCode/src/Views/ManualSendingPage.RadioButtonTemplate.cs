/*
 * Builds a radio button's control template in code: a fixed-size Frame holding a two-ellipse
 * indicator in its top-right corner and a ContentPresenter. Colours and brushes come from
 * AppThemeBindingExtension bindings whose light and dark values are looked up by resource key,
 * first in the page's resources and then in the application's. Visual states named Checked and
 * Unchecked swap those bindings and show or hide the inner "Check" ellipse. That ellipse is found
 * by its registered name in a NameScope set on the frame.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace MorseCode.Views
{
    public partial class ManualSendingPage
    {
        object LoadDataTemplate()
        {
            var frame = new Frame
            {
                HasShadow = false,
                HeightRequest = 90,
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0),
                IsTabStop = true
            };
            SetThemeBinding(frame, Frame.BorderColorProperty, "RadioBorderColorLight", "RadioBackgroundColorDark");
            SetThemeBinding(frame, VisualElement.BackgroundColorProperty, "RadioBackgroundColorLight", "RadioBackgroundColorDark");

            // These state names let the visual state manager switch the frame's look and the inner
            // dot when the radio button's checked state changes.
            var checkedState = new VisualState { Name = "Checked" };
            checkedState.Setters.Add(ThemeSetter(VisualElement.BackgroundColorProperty, "RadioBackgroundColorCheckedLight", "RadioBackgroundColorCheckedDark"));
            checkedState.Setters.Add(ThemeSetter(Frame.BorderColorProperty, "RadioBorderColorCheckedLight", "RadioBorderColorCheckedDark"));
            // TargetName only resolves because "Check" is registered in the frame's NameScope
            // below. Opacity 1 here and 0 in Unchecked shows or hides the inner dot without
            // changing layout.
            checkedState.Setters.Add(new Setter { TargetName = "Check", Property = VisualElement.OpacityProperty, Value = 1d });

            var uncheckedState = new VisualState { Name = "Unchecked" };
            uncheckedState.Setters.Add(ThemeSetter(VisualElement.BackgroundColorProperty, "RadioBackgroundColorLight", "RadioBackgroundColorDark"));
            uncheckedState.Setters.Add(ThemeSetter(Frame.BorderColorProperty, "RadioBorderColorLight", "RadioBorderColorDark"));
            uncheckedState.Setters.Add(new Setter { TargetName = "Check", Property = VisualElement.OpacityProperty, Value = 0d });

            var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
            checkedStates.States.Add(checkedState);
            checkedStates.States.Add(uncheckedState);
            VisualStateManager.SetVisualStateGroups(frame, new VisualStateGroupList { checkedStates });

            // The outer ring is 16 units wide, centred in the 18-unit indicator grid. The 8-unit
            // check dot is centred inside it.
            var ring = new Ellipse
            {
                WidthRequest = 16,
                HeightRequest = 16,
                StrokeThickness = 0.5,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            SetThemeBinding(ring, Shape.StrokeProperty, "RadioEllipseBrushLight", "RadioEllipseBrushDark");
            SetThemeBinding(ring, Shape.FillProperty, "UnderRadioBackgroundBrushLight", "UnderRadioBackgroundBrushDark");

            var check = new Ellipse
            {
                StyleId = "Check",
                WidthRequest = 8,
                HeightRequest = 8,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            SetThemeBinding(check, Shape.StrokeProperty, "RadioCheckedEllipseBrushLight", "RadioCheckedEllipseBrushDark");
            SetThemeBinding(check, Shape.FillProperty, "RadioEllipseBrushLight", "RadioEllipseBrushDark");

            // The Checked and Unchecked setters look up their targets by name in this scope, so it
            // must be attached to the frame that owns the state groups.
            var nameScope = new NameScope();
            NameScope.SetNameScope(frame, nameScope);
            ((INameScope)nameScope).RegisterName("Check", check);

            var indicator = new Grid
            {
                WidthRequest = 18,
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Children = { ring, check }
            };

            // Both children sit in the same single-cell grid. The indicator is pinned to the
            // top-right corner and drawn over the ContentPresenter, which shows the radio button's
            // own content.
            frame.Content = new Grid
            {
                WidthRequest = 100,
                Margin = new Thickness(4),
                Children = { indicator, new ContentPresenter() }
            };

            return frame;
        }

        void SetThemeBinding(BindableObject target, BindableProperty property, string lightKey, string darkKey)
        {
            // The value is a binding rather than a fixed colour, so the property follows the app's
            // light or dark theme.
            target.SetBinding(property, ThemeBinding(target, property, lightKey, darkKey));
        }

        Setter ThemeSetter(BindableProperty property, string lightKey, string darkKey)
        {
            var setter = new Setter { Property = property };
            // The setter itself is passed as the binding target, and the resulting binding becomes
            // the setter's value, applied when the visual state activates.
            setter.Value = ThemeBinding(setter, property, lightKey, darkKey);
            return setter;
        }

        BindingBase ThemeBinding(object target, BindableProperty property, string lightKey, string darkKey)
        {
            var serviceProvider = new XamlServiceProvider();
            // AppThemeBindingExtension needs an IProvideValueTarget to know which object and
            // property it serves. No name scope is supplied.
            serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new[] { target }, property, (INameScope)null));
            var extension = new AppThemeBindingExtension
            {
                Light = FindResource(lightKey),
                Dark = FindResource(darkKey)
            };
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(serviceProvider);
        }

        object FindResource(string key)
        {
            // Page resources are checked first, so a page-level key overrides an application-level
            // key of the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // Throws when the key is found in neither the page's resources nor the application's
            // resources.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
