using System;

namespace MorseCode.Services
{
    public static class DateTimeService
    {
        /// <summary>
        /// Local time, or UTC when the local time zone can't be read.
        /// </summary>
        public static DateTime SafeNow
        {
            get
            {
                try
                {
                    return DateTime.Now;
                }
                catch (Exception)
                {
                    return DateTime.UtcNow;
                }
            }
        }
    }
}
