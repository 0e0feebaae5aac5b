/*
 * Combines bound values with a logical AND.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace MorseCode.ValueConverters
{
    /// <summary>
    /// True when every value is the boolean true.
    /// </summary>
    public class AllTrueMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed true passes; null, false or the string "True" fail. An empty values
            // array gives true.
            return values.All(value => value is true);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
