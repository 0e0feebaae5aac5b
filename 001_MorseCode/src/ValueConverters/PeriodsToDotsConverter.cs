/*
 * Swaps Morse dots and dashes between the plain ASCII '.' and '-' the program stores and
 * typographic glyphs used on screen. Binding calls go through the instance overloads, which pass
 * null through, and the static helpers do the character mapping.
 */
using System;
using Xamarin.Forms;

namespace MorseCode.ValueConverters
{
    public class PeriodsToDotsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => Convert((string)value);

        public string Convert(string value)
        {
            if (value == null)
            {
                return value;
            }

            return ConvertDotsAndDashesToScreenRepresentation(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => ConvertBack((string)value);

        public string ConvertBack(string value)
        {
            if (value == null)
            {
                return value;
            }

            return ConvertDotsAndDashesToProgramRepresentation(value);
        }

        /// <summary>
        /// Each '.' becomes a middle dot and each '-' a minus sign, so ".-" shows as two glyphs
        /// that read better in the UI.
        /// </summary>
        public static string ConvertDotsAndDashesToScreenRepresentation(string morse)
        {
            return morse?.Replace('.', '·').Replace('-', '−');
        }

        /// <summary>
        /// Many look-alike characters a user might type or paste, such as bullets, asterisks,
        /// hyphen and dash variants, '=' and '_', all fold back to '.' or '-'. Typed input
        /// therefore still matches the stored codes.
        /// </summary>
        public static string ConvertDotsAndDashesToProgramRepresentation(string morse)
        {
            return
                morse
                ?.Replace('·', '.').Replace('•', '.').Replace('*', '.')
                .Replace('−', '-').Replace('‐', '-').Replace('‑', '-').Replace('‒', '-').Replace('–', '-').Replace('—', '-').Replace('―', '-').Replace('=', '-').Replace('_', '-');
        }
    }
}
