/*
 * Turns a bound list of Morse code items into one comma-separated line of their short meanings,
 * for display only. Items with short meanings "A" and "B" become "A, B".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MorseCode.Models;
using Xamarin.Forms;

namespace MorseCode.ValueConverters
{
    public class MorseCodeItemsListToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a List<MorseCodeItem>, null included, gives null, so the
            // target shows nothing.
            if (!(value is List<MorseCodeItem> morseCodes))
            {
                return null;
            }
            else
            {
                return string.Join(", ", morseCodes.Select(code => code.MeaningForPresentationShort).ToList());
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
