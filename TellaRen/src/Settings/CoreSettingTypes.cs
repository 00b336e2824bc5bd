/*
 * Defines the app's core setting type and a helper that registers every setting type with a
 * settings manager, one after another.
 */
using System;
using System.Threading.Tasks;

using SharedCore.Settings;
using SharedCore.Settings.Model;

using DalviDex.AssistedLiving.DigitalKey.Settings;
using DalviDex.AssistedLiving.Settings;
using DalviDex.AssistedLiving.TimeAndAttendance.Settings;

namespace TellaRen.Settings
{
    public class CoreSettingTypes : CoreSettingType
    {
        public CoreSettingTypes() : base() { }

        public CoreSettingTypes(string settingKey, string name, object defaultValue, Type type) : base(settingKey, name, defaultValue, type) { }


        public static async Task RegisterCoreSettingTypes(ISettingsManager settingsManager)
        {
            // Each registration is awaited before the next starts, so the setting types are
            // registered one at a time in the order GetAll yields them.
            foreach (var coreSettingType in CoreSettingTypes.GetAll<CoreSettingTypes>())
            {
                await settingsManager.RegisterCoreSetting(coreSettingType);
            }
        }
    }
}
