using System;

namespace GeneralUI.Utils
{
    public static class DatetimeUtils
    {
        /// <summary>
        /// Converts seconds since the Unix epoch to local time.
        /// </summary>
        public static DateTime ConvertFromUnixTimestamp(long unixTimeSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixTimeSeconds).LocalDateTime;
        }
    }
}
