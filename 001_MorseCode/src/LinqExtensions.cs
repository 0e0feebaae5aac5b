/*
 * Averages time spans by their total seconds and returns zero for an empty sequence; the input is
 * enumerated twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MorseCode
{
    public static class LinqExtensions
    {
        public static TimeSpan Average(this IEnumerable<TimeSpan> spans)
        {
            bool isEmpty = spans.Any() == false;

            if (isEmpty)
            {
                return TimeSpan.Zero;
            }

            return TimeSpan.FromSeconds(spans.Select(s => s.TotalSeconds).Average());
        }
    }
}
