/*
 * Maps a percentage on a 0–100 scale to a 0–1 float and back, so 50.0 becomes 0.5f and 0.5f
 * becomes 50.0.
 */
using System;
using Xamarin.Forms;

namespace MorseCode.ValueConverters
{
    public class PercentsToFloatConverter : IValueConverter
    {
        /// <summary>
        /// The unboxing cast needs a boxed double, so a boxed int or float throws
        /// InvalidCastException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => Convert((double)value);

        public float Convert(double value) => (float)(value / 100.0);

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => ConvertBack((float)value);

        public double ConvertBack(float value) => value * 100.0;
    }
}
