/*
 * Builds in code a radio-style template whose colors follow the light or dark app theme: a Frame
 * holding a 100-wide grid with a two-ellipse indicator and a ContentPresenter. LoadDataTemplate
 * assembles the tree and its visual states. ThemeSetter and ThemeBinding turn a pair of resource
 * keys into an app-theme binding. FindResource resolves those keys, and ValueTargetProvider hands
 * the markup extension the object and property being bound.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using MorseCode.Models;
using System;
using Xamarin.Essentials;

namespace MorseCode.Views.Learning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartLearning : ContentView
    {
        public StartLearning()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the root Frame. The inner ellipse is registered under "Check" in a name scope
        /// attached to that frame, so the visual-state setters with TargetName "Check" can find it.
        /// </summary>
        private object LoadDataTemplate()
        {
            var frame = new Frame();
            var nameScope = new NameScope();
            NameScope.SetNameScope(frame, nameScope);

            var ellipseCheck = new Ellipse();
            ((INameScope)nameScope).RegisterName("Check", ellipseCheck);
            // The StyleId is set to the registered name only when none was set, so an existing
            // StyleId is kept.
            if (ellipseCheck.StyleId == null)
            {
                ellipseCheck.StyleId = "Check";
            }

            frame.SetBinding(Frame.BorderColorProperty, ThemeBinding(frame, Frame.BorderColorProperty, "RadioBorderColorLight", "RadioBackgroundColorDark"));
            frame.SetBinding(VisualElement.BackgroundColorProperty, ThemeBinding(frame, VisualElement.BackgroundColorProperty, "RadioBackgroundColorLight", "RadioBackgroundColorDark"));
            frame.HasShadow = false;
            frame.HeightRequest = 90;
            frame.HorizontalOptions = LayoutOptions.Start;
            frame.VerticalOptions = LayoutOptions.Start;
            frame.Padding = new Thickness(0);
            frame.IsTabStop = true;

            // The "Checked" state swaps in the checked colors and sets the inner dot's opacity to
            // 1. The "Unchecked" state below sets it to 0, leaving only the outer ring visible.
            // These names must match the states the hosting control moves the frame into.
            var checkedState = new VisualState { Name = "Checked" };
            checkedState.Setters.Add(ThemeSetter(VisualElement.BackgroundColorProperty, "RadioBackgroundColorCheckedLight", "RadioBackgroundColorCheckedDark"));
            checkedState.Setters.Add(ThemeSetter(Frame.BorderColorProperty, "RadioBorderColorCheckedLight", "RadioBorderColorCheckedDark"));
            checkedState.Setters.Add(new Setter { TargetName = "Check", Property = VisualElement.OpacityProperty, Value = 1d });

            var uncheckedState = new VisualState { Name = "Unchecked" };
            uncheckedState.Setters.Add(ThemeSetter(VisualElement.BackgroundColorProperty, "RadioBackgroundColorLight", "RadioBackgroundColorDark"));
            uncheckedState.Setters.Add(ThemeSetter(Frame.BorderColorProperty, "RadioBorderColorLight", "RadioBorderColorDark"));
            uncheckedState.Setters.Add(new Setter { TargetName = "Check", Property = VisualElement.OpacityProperty, Value = 0d });

            var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
            checkedStates.States.Add(checkedState);
            checkedStates.States.Add(uncheckedState);

            var visualStateGroups = new VisualStateGroupList();
            visualStateGroups.Add(checkedStates);
            // The state groups are attached to the frame itself, so state changes requested on the
            // frame apply these setters.
            frame.SetValue(VisualStateManager.VisualStateGroupsProperty, visualStateGroups);

            // radioGrid and the ContentPresenter are added with no row or column, so they overlap
            // in one cell. End/Start pins the indicator to the top-right corner over the content.
            var contentGrid = new Grid
            {
                WidthRequest = 100,
                Margin = new Thickness(4)
            };

            var radioGrid = new Grid
            {
                WidthRequest = 18,
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };

            // The outer ring is 16x16 and the check dot is 8x8. Both are centered in the 18x18
            // grid, so the dot sits in the middle of the ring.
            var ellipseBackground = new Ellipse();
            ellipseBackground.SetBinding(Shape.StrokeProperty, ThemeBinding(ellipseBackground, Shape.StrokeProperty, "RadioEllipseBrushLight", "RadioEllipseBrushDark"));
            ellipseBackground.SetBinding(Shape.FillProperty, ThemeBinding(ellipseBackground, Shape.FillProperty, "UnderRadioBackgroundBrushLight", "UnderRadioBackgroundBrushDark"));
            ellipseBackground.WidthRequest = 16;
            ellipseBackground.HeightRequest = 16;
            ellipseBackground.StrokeThickness = .5;
            ellipseBackground.VerticalOptions = LayoutOptions.Center;
            ellipseBackground.HorizontalOptions = LayoutOptions.Center;
            radioGrid.Children.Add(ellipseBackground);

            ellipseCheck.SetBinding(Shape.StrokeProperty, ThemeBinding(ellipseCheck, Shape.StrokeProperty, "RadioCheckedEllipseBrushLight", "RadioCheckedEllipseBrushDark"));
            ellipseCheck.SetBinding(Shape.FillProperty, ThemeBinding(ellipseCheck, Shape.FillProperty, "RadioEllipseBrushLight", "RadioEllipseBrushDark"));
            ellipseCheck.WidthRequest = 8;
            ellipseCheck.HeightRequest = 8;
            ellipseCheck.VerticalOptions = LayoutOptions.Center;
            ellipseCheck.HorizontalOptions = LayoutOptions.Center;
            radioGrid.Children.Add(ellipseCheck);

            contentGrid.Children.Add(radioGrid);
            // The ContentPresenter shows the content of the control that uses this template.
            contentGrid.Children.Add(new ContentPresenter());

            frame.Content = contentGrid;
            return frame;
        }

        /// <summary>
        /// The binding is built with the setter itself as its target, and then stored as the
        /// setter's value.
        /// </summary>
        private Setter ThemeSetter(BindableProperty property, string lightKey, string darkKey)
        {
            var setter = new Setter { Property = property };
            setter.Value = ThemeBinding(setter, property, lightKey, darkKey);
            return setter;
        }

        /// <summary>
        /// Both keys are looked up once, when the binding is built. A missing key leaves that
        /// theme's value as null. The extension is asked for its value through
        /// IMarkupExtension&lt;BindingBase&gt;, with a provider that supplies the target.
        /// </summary>
        private BindingBase ThemeBinding(object target, BindableProperty property, string lightKey, string darkKey)
        {
            var extension = new AppThemeBindingExtension
            {
                Light = FindResource(lightKey),
                Dark = FindResource(darkKey)
            };
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(new ValueTargetProvider(target, property));
        }

        /// <summary>
        /// The view's own Resources are searched before the application's, so a local entry wins
        /// when both define a key. Null is returned when neither has the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// This provider answers only requests for IProvideValueTarget and returns null for any
        /// other service type.
        /// </summary>
        private sealed class ValueTargetProvider : IServiceProvider, IProvideValueTarget
        {
            public ValueTargetProvider(object targetObject, object targetProperty)
            {
                TargetObject = targetObject;
                TargetProperty = targetProperty;
            }

            public object TargetObject { get; }

            public object TargetProperty { get; }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(IProvideValueTarget) ? this : null;
            }
        }
    }
}
