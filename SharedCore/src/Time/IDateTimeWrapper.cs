/*
 * Supplies local and UTC time, plus an asynchronously fetched NTP UTC time.
 */
using System;
using System.Threading.Tasks;

namespace SharedCore.Time
{
    public interface IDateTimeWrapper
    {
        DateTime Now { get; }
        DateTime UtcNow { get; }

        Task<DateTime> NtpUtc();

    }
}
