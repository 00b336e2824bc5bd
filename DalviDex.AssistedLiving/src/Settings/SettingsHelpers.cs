/*
 * Picks the next local time for a cache update: a set hour today plus a random number of minutes,
 * moved to tomorrow if that moment has already passed.
 */
using System;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Settings;
using SharedCore.Time;
using DalviDex.AssistedLiving.Settings;

namespace DalviDex.AssistedLiving.Settings
{
    /// <summary>
    /// Provides an interface for retrieving project settings.
    /// </summary>
    internal static class SettingsHelpers
    {
        private const string DEBUG_TAG = nameof(SettingsHelpers);

        public static DateTime GetNextCacheUpdateTime(this ISettingsManager settingsManager)
        {
            int updateHour = settingsManager.GetCoreSetting<int>(AssistedLivingSettingTypes.UpdateHourStart);
            int updateHourDelayMinutes = settingsManager.GetCoreSetting<int>(AssistedLivingSettingTypes.UpdateHourRandomDelay) * 60;
            // E.g. hour 2 and delay 60 give a 3600-minute window. A draw of 90 yields 03:30 today;
            // if it is already 10:00, the method returns 03:30 tomorrow.
            int randomDelayMinutes = SecureRandom.RandomInt32(0, updateHourDelayMinutes);
            DateTime now = TimeManager.GetTimeLocal();
            DateTime updateTime = new DateTime(now.Year, now.Month, now.Day, updateHour, 0, 0);
            updateTime = updateTime.AddMinutes(randomDelayMinutes);
            if (TimeManager.GetTimeLocal() >= updateTime)
            {
                return updateTime.AddDays(1);
            }
            else
            {
                return updateTime;
            }
        }
    }
}
