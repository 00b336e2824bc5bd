using System;
using System.Threading.Tasks;
using SharedCore.Settings;
using SharedCore.Settings.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Settings
{
    /// <summary>
    /// DigitalKey Setting types
    /// </summary>
    public class DigitalKeySettingTypes : CoreSettingType
    {
        /// <summary>
        /// Syncaccess processing time
        /// </summary>
        public static DigitalKeySettingTypes SyncAccessesTimeTaken = new("RenritoSystems_SyncAccessesTimeTaken", "SyncAccessesTimeTaken", 0, typeof(int));

        /// <summary>
        /// SyncAccesses last synced UTC Time
        /// </summary>
        public static DigitalKeySettingTypes AccessesSyncedTime = new("RenritoSystems_AccessesSyncedTime", "AccessesSyncedTime", DateTime.MinValue, typeof(DateTime));

        /// <summary>
        /// Display locking not confirmed popup
        /// </summary>
        public static DigitalKeySettingTypes DisplayWarningOfNotConfirmedLockingPopup = new("RenritoSystems_DisplayWarningOfNotConfirmedLockingPopup", "DisplayWarningOfNotConfirmedLockingPopup", false, typeof(bool));

        /// <summary>
        /// Display lock battery status
        /// </summary>
        public static DigitalKeySettingTypes DisplayLockBatteryStatus = new("RenritoSystems_DisplayLockBatteryStatus", "DisplayLockBatteryStatus", true, typeof(bool));

        /// <summary>
        /// Bluetooth classic discovery duration
        /// </summary>
        public static DigitalKeySettingTypes BluetoothClassicDiscoveryDuration = new("RenritoSystems_BluetoothClassicDiscoveryDuration", "BluetoothClassicDiscoveryDuration", new TimeSpan(0, 0, 0, 30), typeof(TimeSpan));

        /// <summary>
        /// Bluetooth BLE discovery duration
        /// </summary>
        public static DigitalKeySettingTypes BluetoothLowEnergyDiscoveryDuration = new("RenritoSystems_BluetoothLowEnergyDiscoveryDuration", "BluetoothLowEnergyDiscoveryDuration", new TimeSpan(0, 0, 0, 10), typeof(TimeSpan));

        /// <summary>
        /// Number of communication attempts
        /// </summary>
        public static DigitalKeySettingTypes NbrOfCommunicationAttempts = new("RenritoSystems_NbrOfCommunicationAttempts", "NbrOfCommunicationAttempts", 3, typeof(int));

        /// <summary>
        /// URL to Lighthouse Drive
        /// </summary>
        public static DigitalKeySettingTypes UrlToLightHouseDrive = new("RenritoSystems_UrlToLightHouseDrive", "UrlToLightHouseDrive", string.Empty, typeof(string));

        /// <summary>
        /// B3fota enabled
        /// </summary>
        public static DigitalKeySettingTypes B3fotaEnabled = new("RenritoSystems_B3fotaEnabled", "B3fotaEnabled", false, typeof(bool));

        /// <summary>
        /// Size of B3fota chunks in bytes
        /// </summary>
        public static DigitalKeySettingTypes B3fotaChunkSizeBytes = new("RenritoSystems_B3fotaChunkSizeBytes", "B3fotaChunkSizeBytes", 64, typeof(int));

        /// <summary>
        /// Time allocated for initial B3fota transfer before a lock op
        /// </summary>
        public static DigitalKeySettingTypes B3fotaInitialLockTransferSeconds = new("RenritoSystems_B3fotaInitialLockTransferSeconds", "B3fotaInitialLockTransferSeconds", 5, typeof(int));

        /// <summary>
        /// Time allocated for the initial B3fota transfer before a unlock op
        /// </summary>
        public static DigitalKeySettingTypes B3fotaInitialUnlockTransferSeconds = new("RenritoSystems_B3fotaInitialUnlockTransferSeconds", "B3fotaInitialUnlockTransferSeconds", 5, typeof(int));

        /// <summary>
        /// Time allocated for the initial B3fota transfer before a Arrive op
        /// </summary>
        public static DigitalKeySettingTypes B3fotaInitialArriveTransferSeconds = new("RenritoSystems_B3fotaInitialArriveTransferSeconds", "B3fotaInitialArriveTransferSeconds", 5, typeof(int));

        /// <summary>
        /// Time allocated for the initial B3fota transfer before a Leave op
        /// </summary>
        public static DigitalKeySettingTypes B3fotaInitialLeaveTransferSeconds = new("RenritoSystems_B3fotaInitialLeaveTransferSeconds", "B3fotaInitialLeaveTransferSeconds", 5, typeof(int));

        /// <summary>
        /// Time spent on Device after a sub-command max
        /// </summary>
        public static DigitalKeySettingTypes B3fotaSubsequentFallbackSeconds = new("RenritoSystems_B3fotaSubsequentFallbackSeconds", "B3fotaSubsequentFallbackSeconds", 10, typeof(int));

        /// <summary>
        /// Time allocated for a sub-command B3fota transfer
        /// </summary>
        public static DigitalKeySettingTypes B3fotaSubsequentTransferSeconds = new("RenritoSystems_B3fotaSubsequentTransferSeconds", "B3fotaSubsequentTransferSeconds", 10, typeof(int));

        /// <summary>
        /// Number of sub-command connection attempts
        /// </summary>
        public static DigitalKeySettingTypes B3fotaNbrOfSubSeqConnectionAttempts = new("RenritoSystems_B3fotaNbrOfSubSeqConnectionAttempts", "B3fotaNbrOfSubSeqConnectionAttempts", 3, typeof(int));

        // Depassivation

        /// <summary>
        /// Enable Depassivation
        /// </summary>
        public static DigitalKeySettingTypes EnableBatteryDepassivation = new("RenritoSystems_EnableBatteryDepassivation", "EnableBatteryDepassivation", true, typeof(bool));

        /// <summary>
        /// Block commands to devices (in low battery states) if no comm. with devices for this long
        /// </summary>
        public static DigitalKeySettingTypes CriticalBatteryDenyLockCommunicationDelay = new("RenritoSystems_CriticalBatteryDenyLockCommunicationDelay", "CriticalBatteryDenyLockCommunicationDelay", new TimeSpan(60, 0, 0, 0), typeof(TimeSpan));

        /// <summary>
        /// Notify user that commands to devices (in low battery states) are about to be blocked
        /// if no comm with devices for this long
        /// </summary>
        public static DigitalKeySettingTypes CriticalBatteryDenyLockCommunicationWarningDelay = new("RenritoSystems_CriticalBatteryDenyLockCommunicationWarningDelay", "CriticalBatteryDenyLockCommunicationWarningDelay", new TimeSpan(7, 0, 0, 0), typeof(TimeSpan));

        /// <summary>
        /// Block commands to devices (in low battery states) if no comm. with devices for this long
        /// </summary>
        public static DigitalKeySettingTypes CriticalBatteryDenyLockCommunication = new("RenritoSystems_CriticalBatteryDenyLockCommunication", "CriticalBatteryDenyLockCommunication", false, typeof(bool));

        /// <summary>
        /// LighthouseDrive labels that shall be used
        /// </summary>
        public static DigitalKeySettingTypes LighthouseDriveLabels = new("RenritoSystems_LighthouseDriveLabels", "LighthouseDriveLabels", string.Empty, typeof(string));

        /// <summary>
        /// Registers the core setting types.
        /// </summary>
        /// <returns></returns>
        public new static async Task RegisterCoreSettingTypes(ISettingsManager settingsManager)
        {
            // GetAll finds the static fields of this type, so every setting declared above is
            // registered without being listed here.
            foreach (DigitalKeySettingTypes coreSetting in GetAll<DigitalKeySettingTypes>())
            {
                // Settings are registered one at a time, each awaited before the next.
                await settingsManager.RegisterCoreSetting(coreSetting).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalKeySettingTypes"/> class.
        /// </summary>
        public DigitalKeySettingTypes() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalKeySettingTypes"/> class.
        /// </summary>
        /// <param name="settingKey">The setting key.</param>
        /// <param name="name">The name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="type">The type.</param>
        public DigitalKeySettingTypes(string settingKey, string name, object defaultValue, Type type) : base(settingKey, name, defaultValue, type)
        {
        }
    }
}
