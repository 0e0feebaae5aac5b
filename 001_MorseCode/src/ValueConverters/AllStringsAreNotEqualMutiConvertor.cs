/*
 * Negates AllStringsEqualsMutiConvertor, so bindings get true when at least one value differs.
 */
using System;
using Xamarin.Forms;

namespace MorseCode.ValueConverters
{
    /// <summary>
    /// The opposite of <see cref="AllStringsEqualsMutiConvertor"/>.
    /// </summary>
    public class AllStringsAreNotEqualMutiConvertor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With no values the equality check gives true, so the result here is false.
            return !(bool)new AllStringsEqualsMutiConvertor().Convert(values, targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
