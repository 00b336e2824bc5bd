using System;
using System.Threading.Tasks;
using Polly;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server.Interfaces;
using SharedCore.Server;
using Xamarin.Forms;
using SharedCore.Exceptions;

namespace SharedCore.Time {
    /// <summary>
    /// Server time and the device-to-server difference are static and shared by the whole app.
    /// </summary>
    public static class TimeManager {
        private const string DEBUG_TAG = "TimeManager";
        public static DateTime LastKnownServerTimeUTC { get; internal set; } = DateTime.MinValue.ToUniversalTime();
        /// <summary>
        /// MinValue means no server time has been parsed yet, and ValidateDeviceTime skips the
        /// difference check then.
        /// </summary>
        public static TimeSpan LastKnownDeviceToServerTimeDiff { get; set; } = TimeSpan.MinValue;

        // mockable version of DateTime.Now
        public static IDateTimeWrapper DateTimeWrapper {
            get {
                return DependencyService.Get<IDateTimeWrapper>();
            }
        }

        // Use one of these methods for all time related operations in the app.
        // Just make sure you are using the right one for the use case and if the feature should fail without connection or not

        public static DateTime GetTimeLocal() {
            return DateTimeWrapper.Now;
        }

        public static DateTime GetTimeUTC() {
            return DateTimeWrapper.UtcNow;
        }

        public static DateTime GetUnverifiedTimeLocal() {
            return DateTimeWrapper.Now;
        }

        /// <summary>
        /// Without internet this returns MinValue straight away; callers must treat MinValue as no
        /// time.
        /// </summary>
        public static Task<DateTime> GetInternetUtcTime(IConnectionStatusManager connectionStatus) {
            if(connectionStatus.HasInternetConnection == false) {
                return Task.FromResult(DateTime.MinValue);
            }
            return DateTimeWrapper.NtpUtc();
        }

        public static void SetLastKnownServerTime(string serverUTCString) {
            DateTime lastKnownServerTimeUTC = DateTime.MinValue.ToUniversalTime();
            try {
                //This will de-serialize the R-String to proper time in Z-format:

                string microsecondsStripped = serverUTCString.Substring(0, 23); //Strip away last 4 chars ala C# serializer
                string microsecondsStrippedWithZ = microsecondsStripped + "Z"; //Add Z to ensure literal zerro time-zone offset
                lastKnownServerTimeUTC = DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(microsecondsStrippedWithZ);

                // Positive means the device clock is ahead of the server. The difference keeps its
                // old value if parsing fails.
                LastKnownDeviceToServerTimeDiff = GetTimeUTC() - lastKnownServerTimeUTC;
            }
            catch (Exception ex) {
                Logger.Error(DEBUG_TAG, $"Failed setting LastKnownServerTime (string: {serverUTCString}) Exception: {ex}", ex);
            }
            // Set even on failure, which resets the stored server time to MinValue.
            LastKnownServerTimeUTC = lastKnownServerTimeUTC;
        }

        private static bool VerifyAutomaticTime() {
            INativeTime nativeTimeInstance = DependencyService.Get<INativeTime>();
            // Throws instead of returning false, so callers never get false back.
            if (nativeTimeInstance.IsSystemTimeAutomatic() == false) {
                Logger.Warn(DEBUG_TAG, "Automatic time wasn't enabled on device!");
                throw new SharedCoreException(SharedCoreErrorCode.AutomaticTimeNotEnabled);
            }
            return true;
        }

        public static async Task ValidateDeviceTime<T>(IConnectionStatusManager connectionStatus) where T : IAbstractServerConnection<Server.Interfaces.IServerApi> {
            // Make sure device date and time is set to automatic
            bool timeIsAutomatic = VerifyAutomaticTime();
            // On Android automatic time ends the check here. Other platforms always go on to
            // compare with the server.
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android && timeIsAutomatic) {
                // The time is set to automatic. We can guarantee that UTCNOW is formatted with timezone in UTC, i.e. with the Z-character in the end. And also, the time from the OS Is known as not being spoofed.
                // Skip the check against server time.
                return;
            }

            // Check against server time (There is no timezone info in device time so we need the comparison)
            ServerConnectionState state = await connectionStatus.GetConnectionStatus<T>(true);
            if (state == ServerConnectionState.ConnectionReady) {
                // A heartbeat was performed to make sure that LastKnownServerTimeUTC is up to date and not to much of a time diff
                Logger.Debug(DEBUG_TAG, $"Heartbeat was performed to get server time, during device time verification {LastKnownServerTimeUTC}");
            }
            if(LastKnownDeviceToServerTimeDiff != TimeSpan.MinValue) {
                // Allowed range is ±30 minutes. A device 31 minutes ahead or behind the server
                // throws.
                if(LastKnownDeviceToServerTimeDiff.TotalMinutes > 30 || LastKnownDeviceToServerTimeDiff.TotalMinutes < -30) {
                    // TimeDiff is to large since given date is either 30 minutes too far in the future or 30 minutes too old
                    Logger.Warn(DEBUG_TAG, $"Phone time differs to much against servertime. Phonetime is {GetTimeLocal()} Servertime is {LastKnownServerTimeUTC.ToLocalTime()}");
                    throw new SharedCoreException(SharedCoreErrorCode.ServerTimeDiffToLarge);
                }
            }
        }
    }
}
