/*
 * Shows a bound TimeSpan as text by calling its FormatAsString extension. Any other value shows as
 * an empty string.
 */
using System;
using Xamarin.Forms;

namespace MorseCode.ValueConverters
{
    public class TimespanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TimeSpan t)
            {
                return t.FormatAsString();
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion works one way only: a value sent back from the target gives null.
            return null;
        }
    }
}
