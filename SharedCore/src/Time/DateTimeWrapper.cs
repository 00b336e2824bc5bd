/*
 * Supplies the device's local and UTC clock readings and a network time from pool.ntp.org. Network
 * failures are retried with short exponential delays, and DateTime.MinValue is returned when every
 * attempt fails.
 */
using System;
using Polly;
using Polly.Retry;
using SharedCore.Analytics;
using SharedCore.Logging;
using Yort.Ntp;

namespace SharedCore.Time {
    internal class DateTimeWrapper : IDateTimeWrapper
    {
        private const string DEBUG_TAG = "DateTimeWrapper";
        private IAnalytics analytics;

        public DateTime Now
        {
            get { return System.DateTime.Now; }
        }

        public DateTime UtcNow
        {
            get { return System.DateTime.UtcNow; }
        }

        /// <summary>
        /// Until this is called, NTP failures are logged but not reported to analytics.
        /// </summary>
        public void SetAnalytics(IAnalytics analytics) {
            this.analytics = analytics;
        }

        /// <summary>
        /// Only exceptions of type E are retried; after numRetries retries the last one propagates.
        /// The delay is 2^attempt milliseconds, so the default three retries wait 2, 4 and 8 ms.
        /// </summary>
        private static System.Threading.Tasks.Task<T> AttemptAndRetry<E,T>(Func<System.Threading.Tasks.Task<T>> action, int numRetries = 3) where E : System.Exception {
            TimeSpan pollyRetryAttempt(int attemptNumber) {
                return TimeSpan.FromMilliseconds(Math.Pow(2, attemptNumber));
            }

            return Policy.Handle<E>().WaitAndRetryAsync(numRetries, pollyRetryAttempt).ExecuteAsync(action);
        }

        // Falls back to DateTime.MinValue if the NTP request fails
        public async System.Threading.Tasks.Task<DateTime> NtpUtc()
        {
            DateTime utcTime;

            try {
                System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
                Yort.Ntp.NtpClient client = new NtpClient("pool.ntp.org");
                // A new client is made per call, and the retry wrapper makes up to four requests
                // in total.
                RequestTimeResult response = await AttemptAndRetry<NtpNetworkException, RequestTimeResult>(async () => {
                    return await client.RequestTimeAsync();
                }).ConfigureAwait(false);
                stopwatch.Stop();
                
                Logger.Info(DEBUG_TAG, $"Checked date and time against Internet time: {response.NtpTime}. TakeTaken: {stopwatch.ElapsedMilliseconds}ms");

                utcTime = response.NtpTime;
            } catch(NtpNetworkException ex) {
                analytics?.TrackEvent("NTP Time Failed after 3 retries", new System.Collections.Generic.Dictionary<string, string>(){{"Message", ex.Message}, {"SocketErrorCode", ex.SocketErrorCode.ToString()}});
                Logger.Error(DEBUG_TAG, $"Exception when getting NTP-time. SocketErrorCode: {ex.SocketErrorCode} Exception: {ex}", ex);

                utcTime = DateTime.MinValue;
            } catch(Exception ex) {
                Logger.Error(DEBUG_TAG, $"Unhandled Exception when getting NTP-time. Exception: {ex}", ex);
                // Any other exception is logged and rethrown unchanged.
                throw;
            }

            return utcTime;
        }
    }
}
