/*
 * Inclusive range clamping for ints and doubles, and human-readable file sizes using 1024-based
 * units.
 */
using System;

namespace MorseCode
{
    public static class NumericExtensions
    {
        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
                return min;

            if (value > max)
                return max;

            return value;
        }

        public static double Clamp(double value, double min, double max)
        {
            if (value < min)
                return min;

            if (value > max)
                return max;

            return value;
        }

        public static string FormatFileSize(this int fileSize)
        {
            return FormatFileSize((long)fileSize);
        }

        /// <summary>
        /// Example: 1536 bytes gives 1.5, which Math.Round's default banker's rounding turns into
        /// "2 kB". 5,500,000 bytes is about 5.25 MB and keeps one decimal, "5.2 MB". From 10 MB up
        /// decimals are dropped, so 20,000,000 gives "19 MB". The decimal separator follows the
        /// current culture.
        /// </summary>
        public static string FormatFileSize(this long fileSize)
        {
            var kiloByte = 1024;
            var megaByte = kiloByte * 1024;

            if (fileSize < kiloByte)
            {
                return $"{fileSize} B";
            }

            if (fileSize < megaByte)
            {
                return $"{Math.Round((double)fileSize / kiloByte)} kB";
            }

            if (fileSize < megaByte * 10)
            {
                return $"{Math.Round((double)fileSize / megaByte, 1)} MB";
            }

            return $"{Math.Round((double)fileSize / megaByte)} MB";
        }
    }
}
