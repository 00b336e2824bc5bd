using System;
using System.Globalization;

namespace SharedCore.Helpers
{
    /// <summary>
    /// Conversions between DateTime and the ISO 8601 UTC text the servers use
    /// (yyyy-MM-ddTHH:mm:ss.fffZ).
    /// </summary>
    public static class DateTimeHandler
    {
        public const string ISO8601_UTC_FORMAT = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'";

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// A local time is converted to UTC first; an unspecified one is taken as UTC.
        /// </summary>
        public static string GetISO8601UTCString(this DateTime dateTime)
        {
            var utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            return utc.ToString(ISO8601_UTC_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads an ISO 8601 text as UTC; a text without offset is taken as UTC.
        /// </summary>
        public static DateTime GetUTCDateTimeFromISO8601UTCString(this string iso8601String)
        {
            return DateTime.Parse(iso8601String, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// Reads a date text as it is written: with an offset or Z as that instant, without as
        /// unspecified time.
        /// </summary>
        public static DateTime GetDateTimeFromString(string dateTimeString)
        {
            return DateTime.Parse(dateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        /// <summary>
        /// True when time lies from start to end, both included. An end before the start means the
        /// span runs past midnight (22:00-02:00 holds 23:00 and 01:00).
        /// </summary>
        public static bool IsTimeBetween(TimeSpan time, TimeSpan start, TimeSpan end)
        {
            if (start <= end)
            {
                return time >= start && time <= end;
            }

            return time >= start || time <= end;
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetUTCTime()
        {
            return (long)(DateTime.UtcNow - UnixEpoch).TotalSeconds;
        }
    }
}
