/*
 * Converts between DateTime and whole Unix seconds, and ConvertFromUnixTimestamp always returns a
 * UTC DateTime.
 */
using System;

namespace FaxWorkerService
{
    /// <summary>
    /// Unix timestamps in seconds since 1970-01-01 UTC.
    /// </summary>
    public static class FaxServiceConversion
    {
        private static readonly DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static double ConvertToUnixTimestamp(DateTime date)
        {
            // Local and unspecified-kind dates are first made UTC, and Floor rounds down, so 10.9
            // s gives 10 and -0.5 s gives -1.
            return Math.Floor((date.ToUniversalTime() - origin).TotalSeconds);
        }

        public static DateTime ConvertFromUnixTimestamp(long timestamp)
        {
            return origin.AddSeconds(timestamp);
        }
    }
}
