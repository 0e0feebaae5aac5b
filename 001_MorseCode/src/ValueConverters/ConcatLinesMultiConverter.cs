/*
 * Joins string values with the platform line break.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace MorseCode.ValueConverters
{
    /// <summary>
    /// Joins the non-empty values, one per line.
    /// </summary>
    public class ConcatLinesMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-strings become null and are dropped together with empty texts: "a", null, "",
            // "b" give "a" and "b" on two lines; if nothing is left, the result is an empty
            // string.
            return string.Join(Environment.NewLine, values.Select(value => value as string).Where(text => !string.IsNullOrEmpty(text)));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
