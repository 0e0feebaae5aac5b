using System;
using Xamarin.Forms;

namespace MorseCode.ValueConverters
{
    /// <summary>
    /// Upper-casing turns 'ß' into "SS", so a text holding it is shown as written.
    /// </summary>
    public class NoTextTransformForGermanEszettConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is string text && text.Contains("ß") ? TextTransform.None : TextTransform.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
