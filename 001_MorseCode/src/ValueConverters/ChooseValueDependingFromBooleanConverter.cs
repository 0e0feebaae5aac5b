using System;
using Xamarin.Forms;

namespace MorseCode.ValueConverters
{
    /// <summary>
    /// The parameter is "TrueValue | FalseValue"; gives the trimmed part matching the boolean value.
    /// </summary>
    public class ChooseValueDependingFromBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var choices = ((string)parameter).Split('|');
            return (value is true ? choices[0] : choices[1]).Trim();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
