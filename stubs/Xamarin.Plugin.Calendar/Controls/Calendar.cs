// Stand-in for Xamarin.Plugin.Calendar.Controls.Calendar (package not served here): a month of days with
// arrows to the previous and next month; days with events are marked (a dot under the day), and tapping a
// day selects it and runs DayTappedCommand with its date.
using System;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Models;

namespace Xamarin.Plugin.Calendar.Controls
{
    public class Calendar : ContentView
    {
        public static readonly BindableProperty DayTappedCommandProperty = Create(nameof(DayTappedCommand), typeof(ICommand), null);
        public static readonly BindableProperty CultureProperty = Create(nameof(Culture), typeof(CultureInfo), CultureInfo.CurrentCulture);
        public static readonly BindableProperty EventsProperty = Create(nameof(Events), typeof(EventCollection), null);
        /// <summary>
        /// SelectedDate uses the default one-way binding mode here, so the date a tap sets does not
        /// flow back to a bound source; the plugin declares it two-way.
        /// </summary>
        public static readonly BindableProperty SelectedDateProperty = Create(nameof(SelectedDate), typeof(DateTime?), null);
        /// <summary>
        /// Every color defaults to Color.Default here, while the plugin gives most of them set
        /// colors of its own, so a page that leaves them unset looks different.
        /// </summary>
        public static readonly BindableProperty ArrowsColorProperty = CreateColor(nameof(ArrowsColor));
        public static readonly BindableProperty MonthLabelColorProperty = CreateColor(nameof(MonthLabelColor));
        public static readonly BindableProperty YearLabelColorProperty = CreateColor(nameof(YearLabelColor));
        public static readonly BindableProperty DaysTitleColorProperty = CreateColor(nameof(DaysTitleColor));
        public static readonly BindableProperty EventIndicatorColorProperty = CreateColor(nameof(EventIndicatorColor));
        public static readonly BindableProperty EventIndicatorTextColorProperty = CreateColor(nameof(EventIndicatorTextColor));
        public static readonly BindableProperty EventIndicatorSelectedColorProperty = CreateColor(nameof(EventIndicatorSelectedColor));
        public static readonly BindableProperty EventIndicatorSelectedTextColorProperty = CreateColor(nameof(EventIndicatorSelectedTextColor));
        public static readonly BindableProperty DeselectedDayTextColorProperty = CreateColor(nameof(DeselectedDayTextColor));
        /// <summary>
        /// Nothing here reads OtherMonthDayColor: only the shown month's days are drawn and the
        /// cells around them stay empty, where the plugin can fill them with neighbouring months'
        /// days in this color.
        /// </summary>
        public static readonly BindableProperty OtherMonthDayColorProperty = CreateColor(nameof(OtherMonthDayColor));
        public static readonly BindableProperty SelectedDayTextColorProperty = CreateColor(nameof(SelectedDayTextColor));
        public static readonly BindableProperty SelectedDayBackgroundColorProperty = CreateColor(nameof(SelectedDayBackgroundColor));
        /// <summary>
        /// Nothing here reads SelectedDateColor, and no selected date text or list of the day's
        /// events appears under the month as in the plugin.
        /// </summary>
        public static readonly BindableProperty SelectedDateColorProperty = CreateColor(nameof(SelectedDateColor));
        public static readonly BindableProperty SelectedTodayTextColorProperty = CreateColor(nameof(SelectedTodayTextColor));
        public static readonly BindableProperty TodayOutlineColorProperty = CreateColor(nameof(TodayOutlineColor));
        public static readonly BindableProperty TodayFillColorProperty = CreateColor(nameof(TodayFillColor));
        public static readonly BindableProperty TodayTextColorProperty = CreateColor(nameof(TodayTextColor));

        private DateTime shownMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        public Calendar()
        {
            Render();
        }

        public ICommand DayTappedCommand { get => (ICommand)GetValue(DayTappedCommandProperty); set => SetValue(DayTappedCommandProperty, value); }
        public CultureInfo Culture { get => (CultureInfo)GetValue(CultureProperty); set => SetValue(CultureProperty, value); }
        public EventCollection Events { get => (EventCollection)GetValue(EventsProperty); set => SetValue(EventsProperty, value); }
        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public Color ArrowsColor { get => (Color)GetValue(ArrowsColorProperty); set => SetValue(ArrowsColorProperty, value); }
        public Color MonthLabelColor { get => (Color)GetValue(MonthLabelColorProperty); set => SetValue(MonthLabelColorProperty, value); }
        public Color YearLabelColor { get => (Color)GetValue(YearLabelColorProperty); set => SetValue(YearLabelColorProperty, value); }
        public Color DaysTitleColor { get => (Color)GetValue(DaysTitleColorProperty); set => SetValue(DaysTitleColorProperty, value); }
        public Color EventIndicatorColor { get => (Color)GetValue(EventIndicatorColorProperty); set => SetValue(EventIndicatorColorProperty, value); }
        public Color EventIndicatorTextColor { get => (Color)GetValue(EventIndicatorTextColorProperty); set => SetValue(EventIndicatorTextColorProperty, value); }
        public Color EventIndicatorSelectedColor { get => (Color)GetValue(EventIndicatorSelectedColorProperty); set => SetValue(EventIndicatorSelectedColorProperty, value); }
        public Color EventIndicatorSelectedTextColor { get => (Color)GetValue(EventIndicatorSelectedTextColorProperty); set => SetValue(EventIndicatorSelectedTextColorProperty, value); }
        public Color DeselectedDayTextColor { get => (Color)GetValue(DeselectedDayTextColorProperty); set => SetValue(DeselectedDayTextColorProperty, value); }
        public Color OtherMonthDayColor { get => (Color)GetValue(OtherMonthDayColorProperty); set => SetValue(OtherMonthDayColorProperty, value); }
        public Color SelectedDayTextColor { get => (Color)GetValue(SelectedDayTextColorProperty); set => SetValue(SelectedDayTextColorProperty, value); }
        public Color SelectedDayBackgroundColor { get => (Color)GetValue(SelectedDayBackgroundColorProperty); set => SetValue(SelectedDayBackgroundColorProperty, value); }
        public Color SelectedDateColor { get => (Color)GetValue(SelectedDateColorProperty); set => SetValue(SelectedDateColorProperty, value); }
        public Color SelectedTodayTextColor { get => (Color)GetValue(SelectedTodayTextColorProperty); set => SetValue(SelectedTodayTextColorProperty, value); }
        public Color TodayOutlineColor { get => (Color)GetValue(TodayOutlineColorProperty); set => SetValue(TodayOutlineColorProperty, value); }
        public Color TodayFillColor { get => (Color)GetValue(TodayFillColorProperty); set => SetValue(TodayFillColorProperty, value); }
        public Color TodayTextColor { get => (Color)GetValue(TodayTextColorProperty); set => SetValue(TodayTextColorProperty, value); }

        private static BindableProperty Create(string name, Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(Calendar), defaultValue, propertyChanged: (bindable, oldValue, newValue) => ((Calendar)bindable).Render());
        }

        private static BindableProperty CreateColor(string name)
        {
            return Create(name, typeof(Color), Color.Default);
        }

        private void Render()
        {
            var format = (Culture ?? CultureInfo.CurrentCulture).DateTimeFormat;
            var grid = new Grid { ColumnSpacing = 2, RowSpacing = 2 };
            for (var column = 0; column < 7; column++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            grid.Children.Add(ArrowButton("<", -1), 0, 0);
            var title = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
            title.Children.Add(new Label { Text = format.GetMonthName(shownMonth.Month), TextColor = MonthLabelColor });
            title.Children.Add(new Label { Text = shownMonth.Year.ToString(), TextColor = YearLabelColor });
            grid.Children.Add(title, 1, 6, 0, 1);
            grid.Children.Add(ArrowButton(">", 1), 6, 0);

            for (var column = 0; column < 7; column++)
            {
                var dayOfWeek = ((int)format.FirstDayOfWeek + column) % 7;
                grid.Children.Add(new Label { Text = format.AbbreviatedDayNames[dayOfWeek], TextColor = DaysTitleColor, HorizontalTextAlignment = TextAlignment.Center }, column, 1);
            }

            var offset = ((int)shownMonth.DayOfWeek - (int)format.FirstDayOfWeek + 7) % 7;
            for (var date = shownMonth; date.Month == shownMonth.Month; date = date.AddDays(1))
            {
                var cell = offset + date.Day - 1;
                grid.Children.Add(DayButton(date), cell % 7, 2 + cell / 7);
                if (Events?.ContainsKey(date) == true)
                {
                    grid.Children.Add(new Label { Text = "•", TextColor = EventIndicatorColor, HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.End, InputTransparent = true }, cell % 7, 2 + cell / 7);
                }
            }

            Content = grid;
        }

        private Button ArrowButton(string text, int months)
        {
            var button = new Button { Text = text, TextColor = ArrowsColor, BackgroundColor = Color.Transparent };
            button.Clicked += (sender, e) =>
            {
                shownMonth = shownMonth.AddMonths(months);
                Render();
            };
            return button;
        }

        private Button DayButton(DateTime date)
        {
            var selected = date == SelectedDate;
            var today = date == DateTime.Today;
            var hasEvents = Events?.ContainsKey(date) == true;
            var button = new Button
            {
                Text = date.Day.ToString(),
                Padding = 0,
                BackgroundColor = selected ? SelectedDayBackgroundColor : today ? TodayFillColor : Color.Transparent,
                BorderColor = selected && hasEvents ? EventIndicatorSelectedColor : hasEvents ? EventIndicatorColor : today ? TodayOutlineColor : Color.Transparent,
                BorderWidth = hasEvents || today ? 1 : 0,
                TextColor = selected && hasEvents ? EventIndicatorSelectedTextColor
                    : selected ? (today ? SelectedTodayTextColor : SelectedDayTextColor)
                    : hasEvents ? EventIndicatorTextColor
                    : today ? TodayTextColor : DeselectedDayTextColor,
            };
            button.Clicked += (sender, e) =>
            {
                SelectedDate = date;
                if (DayTappedCommand?.CanExecute(date) == true)
                {
                    DayTappedCommand.Execute(date);
                }
            };
            return button;
        }
    }
}
