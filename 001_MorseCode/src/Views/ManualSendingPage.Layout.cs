/*
 * Builds the manual sending page's visual tree in code. It registers each named element in the
 * page's name scope and stores it in a field, then adds theme color resources and a radio button
 * style. Next it lays out a three-row grid: output radio buttons, a bound instruction label, and a
 * send button whose press and release call TurnOutputOn and TurnOutputOff. Resources are added
 * before any lookup that reads them.
 */
using MorseCode.Resources;
using MorseCode.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views
{
    public partial class ManualSendingPage : ContentPage
    {
        private ManualSendingPage @this;
        private Grid pageGrid;
        private RadioButton RadioOutputSound;
        private RadioButton RadioOutputFlashlight;
        private RadioButton RadioOutputVibrations;
        private ImageButton sendButton;

        private void InitializeComponent()
        {
            var grid = new Grid();
            var radioOutputSound = new RadioButton();
            var radioOutputFlashlight = new RadioButton();
            var radioOutputVibrations = new RadioButton();
            var sendButtonView = new ImageButton();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);

            void RegisterName(string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            RegisterName("this", this);
            RegisterName("pageGrid", grid);
            RegisterName("RadioOutputSound", radioOutputSound);
            RegisterName("RadioOutputFlashlight", radioOutputFlashlight);
            RegisterName("RadioOutputVibrations", radioOutputVibrations);
            RegisterName("sendButton", sendButtonView);

            this.@this = this;
            pageGrid = grid;
            RadioOutputSound = radioOutputSound;
            RadioOutputFlashlight = radioOutputFlashlight;
            RadioOutputVibrations = radioOutputVibrations;
            sendButton = sendButtonView;

            Title = Strings.ManualSending;
            FlowDirection = LanguageSelectorService.FlowDirectionForCurrentLanguage;
            this.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty,
                FindStaticResource("PageBackgroundColorLight"),
                FindStaticResource("PageBackgroundColorDark"));

            this.Resources.Add("RadioImageColorLight", Color.FromRgba(50, 49, 48, 255));
            this.Resources.Add("RadioImageColorDark", Color.FromRgba(255, 255, 255, 255));
            this.Resources.Add("RadioBackgroundColorLight", Color.FromRgba(236, 235, 234, 255));
            this.Resources.Add("RadioBackgroundColorDark", Color.FromRgba(50, 49, 48, 255));
            this.Resources.Add("RadioBorderColorLight", Color.FromRgba(147, 146, 255, 255));
            this.Resources.Add("RadioBorderColorDark", Color.FromRgba(50, 49, 48, 255));
            this.Resources.Add("RadioBorderColorCheckedLight", Color.FromRgba(51, 0, 255, 255));
            this.Resources.Add("RadioBorderColorCheckedDark", Color.FromRgba(187, 134, 252, 255));
            this.Resources.Add("RadioEllipseBrushLight", new SolidColorBrush(Color.Blue));
            this.Resources.Add("RadioEllipseBrushDark", new SolidColorBrush(Color.FromRgba(187, 134, 252, 255)));
            this.Resources.Add("RadioCheckedEllipseBrushLight", new SolidColorBrush(Color.Black));
            this.Resources.Add("RadioCheckedEllipseBrushDark", new SolidColorBrush(Color.White));
            this.Resources.Add("UnderRadioBackgroundBrushLight", new SolidColorBrush((Color)FindStaticResource("PageBackgroundColorLight")));
            this.Resources.Add("UnderRadioBackgroundBrushDark", new SolidColorBrush(Color.Transparent));

            var bigRadioButtonTemplate = new ControlTemplate(LoadDataTemplate);
            this.Resources.Add("BigRadioButtonTemplate", bigRadioButtonTemplate);

            var bigRadioButtonStyle = new Style(typeof(RadioButton));
            bigRadioButtonStyle.Setters.Add(new Setter
            {
                Property = TemplatedView.ControlTemplateProperty,
                Value = FindStaticResource("BigRadioButtonTemplate")
            });
            this.Resources.Add(bigRadioButtonStyle);

            grid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Star }
            };
            grid.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Auto }
            };

            var radioButtonGroup = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 5, 0, 0)
            };
            radioButtonGroup.SetValue(RadioButtonGroup.GroupNameProperty, "Output");
            radioButtonGroup.SetBinding(VisualElement.IsVisibleProperty, new Binding("OutputTypeCanBeChanged", BindingMode.OneTime));

            radioOutputSound.CheckedChanged += OutputTypeChanged;
            radioOutputSound.Content = CreateOutputContent("baseline_volume_up_24", "\uE15D", Strings.Sound);
            radioButtonGroup.Children.Add(radioOutputSound);

            radioOutputFlashlight.CheckedChanged += OutputTypeChanged;
            radioOutputFlashlight.Content = CreateOutputContent("baseline_highlight_24", "\uE754", Strings.Flashlight);
            radioButtonGroup.Children.Add(radioOutputFlashlight);

            radioOutputVibrations.CheckedChanged += OutputTypeChanged;
            radioOutputVibrations.Content = CreateOutputContent("baseline_vibration_24", "\uE877", Strings.Vibrations);
            radioButtonGroup.Children.Add(radioOutputVibrations);

            grid.Children.Add(radioButtonGroup);

            var pageText = new Label
            {
                Padding = new Thickness(20, 0),
                LineHeight = 2d,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            pageText.SetBinding(Label.TextProperty, new Binding("InstructionsForUserText"));
            Grid.SetRow(pageText, 1);
            grid.Children.Add(pageText);

            sendButtonView.SetBinding(ImageButton.SourceProperty, new Binding("SendButtonIcon"));
            sendButtonView.SetBinding(AutomationProperties.NameProperty, new Binding("SendButtonHint"));
            sendButtonView.SetOnAppTheme<object>(ImageButton.BorderColorProperty,
                FindStaticResource("TextColorLight"),
                FindStaticResource("TextColorDark"));
            sendButtonView.BackgroundColor = Color.FromRgb(21, 101, 192);
            sendButtonView.BorderWidth = 2d;
            sendButtonView.Margin = new Thickness(20, 5, 20, 20);
            sendButtonView.HorizontalOptions = LayoutOptions.Fill;
            Grid.SetRow(sendButtonView, 2);
            sendButtonView.Pressed += TurnOutputOn;
            sendButtonView.Released += TurnOutputOff;

            var screenSizes = new VisualStateGroup { Name = "ScreenSizes" };

            var smallScreen = new VisualState { Name = "SmallScreen" };
            smallScreen.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
            smallScreen.Setters.Add(new Setter { Property = ImageButton.PaddingProperty, Value = new Thickness(0, 5) });
            smallScreen.Setters.Add(new Setter { Property = ImageButton.CornerRadiusProperty, Value = 5 });
            smallScreen.StateTriggers.Add(new AdaptiveTrigger { MinWindowHeight = 0d });
            screenSizes.States.Add(smallScreen);

            var mediumScreen = new VisualState { Name = "MediumScreen" };
            mediumScreen.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 80d });
            mediumScreen.Setters.Add(new Setter { Property = ImageButton.PaddingProperty, Value = new Thickness(0, 20) });
            mediumScreen.Setters.Add(new Setter { Property = ImageButton.CornerRadiusProperty, Value = 10 });
            mediumScreen.StateTriggers.Add(new AdaptiveTrigger { MinWindowHeight = 350d });
            screenSizes.States.Add(mediumScreen);

            bool isAndroid = Device.RuntimePlatform == Device.Android;
            var largeScreen = new VisualState { Name = "LargeScreen" };
            largeScreen.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = isAndroid ? 200d : 80d });
            largeScreen.Setters.Add(new Setter { Property = ImageButton.PaddingProperty, Value = isAndroid ? new Thickness(0, 80) : new Thickness(0, 20) });
            largeScreen.Setters.Add(new Setter { Property = ImageButton.CornerRadiusProperty, Value = isAndroid ? 15 : 10 });
            largeScreen.StateTriggers.Add(new AdaptiveTrigger { MinWindowHeight = 600d });
            screenSizes.States.Add(largeScreen);

            VisualStateManager.SetVisualStateGroups(sendButtonView, new VisualStateGroupList { screenSizes });
            grid.Children.Add(sendButtonView);

            Content = grid;
        }

        /// <summary>
        /// Icon colors come from the page's RadioImageColor keys, so those resources must already
        /// be added.
        /// </summary>
        private StackLayout CreateOutputContent(string androidFileName, string uwpGlyph, string text)
        {
            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10, 0, 0),
                Orientation = StackOrientation.Vertical
            };

            var image = new Image();
            image.SetOnAppTheme<object>(Image.SourceProperty,
                CreatePlatformIcon(androidFileName, uwpGlyph, "RadioImageColorLight"),
                CreatePlatformIcon(androidFileName, uwpGlyph, "RadioImageColorDark"));
            content.Children.Add(image);

            content.Children.Add(new Label
            {
                Text = text,
                HorizontalTextAlignment = TextAlignment.Center
            });

            return content;
        }

        private ImageSource CreatePlatformIcon(string androidFileName, string uwpGlyph, string colorKey)
        {
            var icon = new PlatformIconExtension
            {
                AndroidFileName = androidFileName,
                UwpGlyph = uwpGlyph,
                UwpColor = (Color)FindStaticResource(colorKey)
            };
            return ((IMarkupExtension<ImageSource>)icon).ProvideValue(null);
        }

        /// <summary>
        /// Page resources are checked first, so a page key overrides an application key with the
        /// same name.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
