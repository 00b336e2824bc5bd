using System;
using System.Threading.Tasks;
using SharedCore.Settings;
using SharedCore.Settings.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Settings
{
    /// <summary>
    /// TimeAndAttendance Setting types
    /// </summary>
    public class TimeAndAttendanceSettingTypes : CoreSettingType
    {
        /// <summary>
        /// How services are displayed, from the server settings
        /// </summary>
        public static TimeAndAttendanceSettingTypes ServicesDisplayModeType = new("RenritoSystems_ServicesDisplayMode", "ServicesDisplayMode", default(ServicesDisplayMode), typeof(ServicesDisplayMode));

        /// <summary>
        /// Display the planned travel time, from the server settings
        /// </summary>
        public static TimeAndAttendanceSettingTypes DisplayPlannedTravelTime = new("RenritoSystems_DisplayPlannedTravelTime", "DisplayPlannedTravelTime", false, typeof(bool));

        /// <summary>
        /// Registers the core setting types.
        /// </summary>
        public static async Task RegisterCoreSettingTypes(ISettingsManager settingsManager)
        {
            foreach (TimeAndAttendanceSettingTypes coreSetting in GetAll<TimeAndAttendanceSettingTypes>())
            {
                await settingsManager.RegisterCoreSetting(coreSetting).ConfigureAwait(false);
            }
        }

        public TimeAndAttendanceSettingTypes() : base()
        {
        }

        public TimeAndAttendanceSettingTypes(string settingKey, string name, object defaultValue, Type type) : base(settingKey, name, defaultValue, type)
        {
        }
    }
}
