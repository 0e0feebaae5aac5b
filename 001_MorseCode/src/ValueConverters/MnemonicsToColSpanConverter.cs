using System;
using Xamarin.Forms;

namespace MorseCode.ValueConverters
{
    /// <summary>
    /// Without mnemonics the meaning also takes the mnemonics column: span 2, otherwise 1.
    /// </summary>
    public class MnemonicsToColSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? 2 : 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
