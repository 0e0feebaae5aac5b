/*
 * Formatting helpers for numbers, durations and dates, plus a method that only creates a Um
 * Al-Qura calendar instance.
 */
#region
using System;
using System.Globalization;
#endregion

namespace MorseCode
{
    public static class DateTimeExtensions
    {
        public static string ToStringWithTwoFixedDecimalPlaces(this double value)
        {
            return value.ToString("0.00");
        }

        public static string ToStringWithTwoFixedNumbers(this int value)
        {
            return value.ToString("00");
        }

        public static void PreventLinkerToRemoveArabicCalendar()
        {
            var calendar = new System.Globalization.UmAlQuraCalendar();
            return;
        }

        public static string FormatAsString(this TimeSpan duration)
        {
            // The hh specifier is the hours component only, so days are dropped: 1 day 2 hours 3
            // minutes 4 seconds prints 02:03:04.
            return string.Format("{0:hh\\:mm\\:ss}", duration);
        }

        public static string DateToFileSuffixFormat(this DateTime now)
        {
            var month = now.Month.ToString("00");
            var day = now.Day.ToString("00");
            // The year is not padded, while the month and day always have two digits.
            return string.Format("{0}-{1}-{2}", now.Year, month, day);
        }
    }
}
