using System;
using System.Linq;
using Xamarin.Forms;

namespace MorseCode.ValueConverters
{
    /// <summary>
    /// True when every value is the same string (null counts as a value).
    /// </summary>
    public class AllStringsEqualsMutiConvertor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return values.All(value => value as string == values[0] as string);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
