/*
 * Static helpers that read core settings through ISettingsManager. They move the core token into
 * secure storage, make and store a new encrypted token, check that registration settings exist,
 * and decide whether cached data is still fresh. They also work out the next local time for a
 * cache update, which includes a random delay.
 */
using System;
using System.Threading.Tasks;

using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Settings;
using SharedCore.Settings.Model;
using SharedCore.Time;

using Xamarin.Essentials.Interfaces;

using DalviDex.AssistedLiving.DigitalKey.Settings;
using DalviDex.AssistedLiving.Settings;

namespace TellaRen.Settings
{
    static class SettingsHelpers
    {
        private const string DEBUG_TAG = "SettingsHelpers";

        internal static async Task MigrateCoreTokenToSecureStorage(ISettingsManager settingsManager, ISecureStorage secureStorage)
        {
            // A blank or missing token is not copied. The value is left in settings, as this
            // method only writes to secure storage.
            String coreToken = settingsManager.GetCoreSetting<String>(SharedSettingTypes.CoreToken);
            if (!String.IsNullOrWhiteSpace(coreToken))
            {
                await secureStorage.SetAsync("CoreToken", coreToken);
            }
        }

        public static async Task<String> GenerateNewToken(ISettingsManager settingsManager)
        {
            String customerName = settingsManager.GetCoreSetting<String>(SharedSettingTypes.CustomerName);
            // The token is made by encrypting the local creation time together with the customer
            // name, using the Application key type. It is masked before it is logged and is then
            // saved as the CoreToken setting.
            string token = global::SharedCore.Helpers.Rijndael.Encrypt("Created:" + TimeManager.GetTimeLocal().ToString() + ", CustomerName:" + customerName, global::SharedCore.Helpers.Rijndael.KeyType.Application); //create mobile unique "license ym id" (token)
            Logger.Debug(DEBUG_TAG, "New security token generated: " + StringExtensions.MaskWithStars(token));
            await settingsManager.UpdateCoreSetting(SharedSettingTypes.CoreToken, token);
            return token;
        }

        /// <summary>
        /// Registration counts only when the app token, the device ID and the web service URL are
        /// all non-empty. The first empty one returns false.
        /// </summary>
        public static bool IsCoreRegistered(ISettingsManager settingsManager)
        {
            String appToken = settingsManager.GetCoreSetting<String>(SharedSettingTypes.AppToken);
            if (String.IsNullOrEmpty(appToken))
            {
                return false;
            }

            String deviceId = settingsManager.GetCoreSetting<String>(SharedSettingTypes.DeviceId);
            if (String.IsNullOrEmpty(deviceId))
            {
                return false;
            }

            String webServerURL = settingsManager.GetCoreSetting<String>(AssistedLivingSettingTypes.WebServiceURL);
            if (String.IsNullOrEmpty(webServerURL))
            {
                return false;
            }

            return true;
        }

        public static bool IsCacheValid(ISettingsManager settingsManager)
        {
            global::SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Checking if cache is valid:");
            DateTime latestDataSyncTime = settingsManager.GetCoreSetting<DateTime>(AssistedLivingSettingTypes.DataSyncedTime);
            Logger.Debug(DEBUG_TAG, string.Format("Latest data Utc sync time {0}", latestDataSyncTime));

            // A sync time equal to the setting's default means data was never synced, so the cache
            // is treated as invalid.
            if (latestDataSyncTime.Equals(Convert.ChangeType(AssistedLivingSettingTypes.DataSyncedTime.DefaultValue, AssistedLivingSettingTypes.DataSyncedTime.ValueType)))
            {
                return false;
            }

            int cacheValid = settingsManager.GetCoreSetting<int>(AssistedLivingSettingTypes.CacheDuration);
            Logger.Debug(DEBUG_TAG, string.Format("Cache valid duration {0}", cacheValid));
            // A cache duration of zero means the cache is never valid. For example, a sync at
            // 10:00 with a duration of 60 gives a valid-to time of 11:00, so a check at 11:01 UTC
            // returns false.
            if (cacheValid != 0)
            {
                DateTime cacheValidTo = latestDataSyncTime.AddMinutes(cacheValid);
                Logger.Debug(DEBUG_TAG, "CacheValidTo Utc:" + cacheValidTo.ToString() + " current time Utc :" + TimeManager.GetTimeUTC().ToString());

                if (TimeManager.GetTimeUTC() > cacheValidTo)
                {
                    Logger.Debug(DEBUG_TAG, string.Format("Cache NOT valid du to: {0} > {1}", TimeManager.GetTimeUTC(), cacheValidTo.ToString()));
                    return false;
                }

                Logger.Debug(DEBUG_TAG, string.Format("Cache IS valid."));
                return true;
            }

            return false;
        }
        public static DateTime GetNextCacheUpdateTime(ISettingsManager settingsManager)
        {
            int cacheUpdateHourStart = settingsManager.GetCoreSetting<int>(AssistedLivingSettingTypes.UpdateHourStart);
            // The random delay setting is given in hours and is turned into minutes here. For
            // example, 2 becomes 120, which is the upper bound for the random offset.
            int cacheUpdateMinutesDelay = settingsManager.GetCoreSetting<int>(AssistedLivingSettingTypes.UpdateHourRandomDelay) * 60;
            // A new random offset is drawn on every call, so repeated calls can return different
            // times.
            int rndDelayMinutes = SecureRandom.RandomInt32(0, cacheUpdateMinutesDelay);
            DateTime currentDateTimeLocal = TimeManager.GetTimeLocal();
            // An UpdateHourStart outside 0–23 makes this DateTime constructor throw.
            DateTime nextCacheUpdateTime = new DateTime(currentDateTimeLocal.Year, currentDateTimeLocal.Month, currentDateTimeLocal.Day, cacheUpdateHourStart, 0, 0);
            nextCacheUpdateTime = nextCacheUpdateTime.AddMinutes(rndDelayMinutes);
            // If today's slot has already passed, the same time tomorrow is used. For example,
            // with a start hour of 3 and an offset of 45, the slot is 03:45. A call at 10:00 then
            // returns 03:45 the next day.
            if (TimeManager.GetTimeLocal() >= nextCacheUpdateTime)
            {
                return nextCacheUpdateTime.AddDays(1);
            }
            return nextCacheUpdateTime;
        }
    }
}
