/*
 * Maps each mark of a Morse code to a localized spoken word and joins the words with spaces.
 */
using System;
using System.Linq;
using MorseCode.Resources;
using Xamarin.Forms;

namespace MorseCode.ValueConverters
{
    /// <summary>
    /// Spells a Morse code out for screen readers: ".-" becomes "dot dash".
    /// </summary>
    public class MorseToAccessibleTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value goes through PeriodsToDotsConverter first; a null result becomes an empty
            // text and so an empty description.
            var code = PeriodsToDotsConverter.ConvertDotsAndDashesToProgramRepresentation(value as string) ?? string.Empty;
            return string.Join(" ", code.Select(SpeakableName));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Marks without a word, such as a letter, are spoken as themselves.
        /// </summary>
        private static string SpeakableName(char mark) => mark switch
        {
            '.' => Strings.Dot,
            '-' => Strings.Dash,
            '/' => Strings.Slash,
            ' ' => Strings.Space,
            _ => mark.ToString(),
        };
    }
}
