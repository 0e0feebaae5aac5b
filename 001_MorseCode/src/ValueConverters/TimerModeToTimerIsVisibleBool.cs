/*
 * Turns a timer mode into a visibility flag. The flag is true for every mode except Off.
 */
using System;
using MorseCode.ViewModels;
using Xamarin.Forms;

namespace MorseCode.ValueConverters
{
    public class TimerModeToTimerIsVisibleBool : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or one that is not a TimerMode gives false, so the timer stays hidden.
            return value is TimerMode mode && mode != TimerMode.Off;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
