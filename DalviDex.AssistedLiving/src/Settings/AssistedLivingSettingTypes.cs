/*
 * Declares the module's settings as static instances, each pairing a stored key, a display name, a
 * default value and the value's type. RegisterCoreSettingTypes collects every such instance
 * through CoreSettingType.GetAll and registers them one at a time with the given settings manager,
 * awaiting each before the next. Other code reads values back by passing these instances to the
 * manager, as SettingsHelpers does with the two update-hour settings.
 */
using System.Threading.Tasks;
using SharedCore.Settings;
using SharedCore.Settings.Model;

namespace DalviDex.AssistedLiving.Settings
{
    public class AssistedLivingSettingTypes : CoreSettingType
    {
        public AssistedLivingSettingTypes() : base()
        {
        }

        /// <summary>
        /// All four values go straight to the base; every declaration below passes a default whose
        /// type matches the given type.
        /// </summary>
        public AssistedLivingSettingTypes(string settingKey, string name, object defaultValue, System.Type type) : base(settingKey, name, defaultValue, type)
        {
        }

        /// <summary>
        /// The setting's value type, under the name its callers use.
        /// </summary>
        public System.Type ValueType => Type;

        public static async Task RegisterCoreSettingTypes(ISettingsManager settingsManager)
        {
            // Registration is sequential, so a failing await stops the loop and leaves the later
            // settings unregistered.
            foreach (AssistedLivingSettingTypes p in CoreSettingType.GetAll<AssistedLivingSettingTypes>())
            {
                await settingsManager.RegisterCoreSetting(p);
            }
        }

        // --------------------------------
        // General
        // --------------------------------
        public static AssistedLivingSettingTypes ApiKey = new AssistedLivingSettingTypes("RenritoSystems_CareApiKey", "CareApiKey", string.Empty, typeof(string));
        /// <summary>
        /// String settings default to empty, except Language, which defaults to "en".
        /// </summary>
        public static AssistedLivingSettingTypes WebServiceURL = new AssistedLivingSettingTypes("RenritoSystems_WebServiceURL", "WebServiceURL", string.Empty, typeof(string));
        public static AssistedLivingSettingTypes SystemVersion = new AssistedLivingSettingTypes("RenritoSystems_SystemVersion", "SystemVersion", string.Empty, typeof(string));
        public static AssistedLivingSettingTypes DefaultTab = new AssistedLivingSettingTypes("RenritoSystems_DefaultTab", "DefaultTab", DefaultClientsTab.Clients, typeof(DefaultClientsTab));
        public static AssistedLivingSettingTypes Language = new AssistedLivingSettingTypes("RenritoSystems_Language", "Language", "en", typeof(string));
        /// <summary>
        /// The default is 7 * 24 * 60 = 10080, the number of minutes in seven days.
        /// </summary>
        public static AssistedLivingSettingTypes CacheDuration = new AssistedLivingSettingTypes("RenritoSystems_CacheDuration", "CacheDuration", 7 * 24 * 60, typeof(int));
        public static AssistedLivingSettingTypes DeviceBluetoothAddress = new AssistedLivingSettingTypes("RenritoSystems_DeviceBluetoothAddress", "DeviceBluetoothAddress", string.Empty, typeof(string));
        // --------------------------------
        // Security
        // --------------------------------
        public static AssistedLivingSettingTypes SystemLockProtocolType = new AssistedLivingSettingTypes("RenritoSystems_SystemLockProtocol", "SystemLockProtocol", SystemLockProtocols.Mixed, typeof(SystemLockProtocols));
        public static AssistedLivingSettingTypes DataSecurityType = new AssistedLivingSettingTypes("RenritoSystems_DataSecurity", "DataSecurity", DataSecurity.Default, typeof(DataSecurity));
        // --------------------------------
        // Time
        // --------------------------------
        public static AssistedLivingSettingTypes ServerTimeZoneInfoId = new AssistedLivingSettingTypes("RenritoSystems_LocalTimeZoneInfoId", "LocalTimeZoneInfoId", System.TimeZoneInfo.Local.Id, typeof(string));
        public static AssistedLivingSettingTypes RequireAutomaticTimeAndTimeZone = new AssistedLivingSettingTypes("RenritoSystems_RequireAutomaticTimeAndTimeZone", "RequireAutomaticTimeAndTimeZone", true, typeof(bool));
        // --------------------------------
        // Sync
        // --------------------------------
        public static AssistedLivingSettingTypes UpdateHourStart = new AssistedLivingSettingTypes("RenritoSystems_UpdateHourStart", "UpdateHourStart", 2, typeof(int));
        /// <summary>
        /// Multiplied by 60 in GetNextCacheUpdateTime to give the random window in minutes; the
        /// default of 60 gives a 3600-minute window.
        /// </summary>
        public static AssistedLivingSettingTypes UpdateHourRandomDelay = new AssistedLivingSettingTypes("RenritoSystems_UpdateHourRandomDelay", "UpdateHourRandomDelay", 60, typeof(int));
        public static AssistedLivingSettingTypes SyncAllTimeTaken = new AssistedLivingSettingTypes("RenritoSystems_SyncAllTimeTaken", "SyncAllTimeTaken", 0, typeof(int));
        public static AssistedLivingSettingTypes SyncBasicDataTimeTaken = new AssistedLivingSettingTypes("RenritoSystems_SyncBasicDataTimeTaken", "SyncBasicDataTimeTaken", 0, typeof(int));
        /// <summary>
        /// The DateTime.MinValue default sorts before any real sync time.
        /// </summary>
        public static AssistedLivingSettingTypes DataSyncedTime = new AssistedLivingSettingTypes("RenritoSystems_DataSyncedTime", "DataSyncedTime", System.DateTime.MinValue, typeof(System.DateTime));
        // --------------------------------
        // Lock
        // --------------------------------
        public static AssistedLivingSettingTypes LockScreenDelay = new AssistedLivingSettingTypes("RenritoSystems_LockScreenDelay", "LockScreenDelay", 60, typeof(int));
        // --------------------------------
        // Lighthouse
        // --------------------------------
        public static AssistedLivingSettingTypes LighthouseEnabled = new AssistedLivingSettingTypes("RenritoSystems_LighthouseEnabled", "LighthouseEnabled", false, typeof(bool));
        public static AssistedLivingSettingTypes LighthouseServerUrl = new AssistedLivingSettingTypes("RenritoSystems_LighthouseServerUrl", "LighthouseServerUrl", string.Empty, typeof(string));
        public static AssistedLivingSettingTypes LighthouseLogLevel = new AssistedLivingSettingTypes("RenritoSystems_LighthouseLogLevel", "LighthouseLogLevel", 2, typeof(int));

        // --------------------------------
        // Login        
        // --------------------------------
        public static AssistedLivingSettingTypes LoginMethodType = new AssistedLivingSettingTypes("RenritoSystems_LoginMethod", "LoginMethod", LoginMethod.Basic, typeof(LoginMethod));
    }
}
