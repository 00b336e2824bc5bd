using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.ApplicationConfiguration;
using SharedCore.Device;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Response;
using SharedCore.Settings;
using SharedCore.Settings.Storage;
using SharedCore.Storage.BaseSQLite;

namespace SharedCore.Request
{
    /// <summary>
    /// Base of the init request of an app. Its ProcessRequest gives the core what every other
    /// part needs before the app's own init runs: the storage, the settings (loaded from the
    /// storage) and the special features.
    /// </summary>
    public abstract class AbstractInitRequest<R, C> : AbstractCoreRequest<R, C> where R : AbstractResponse, new() where C : ISharedCore
    {
        private const string DEBUG_TAG = "AbstractInitRequest";

        /// <summary>
        /// Storage and settings manager are created once; an init run again (e.g. after a new
        /// registration) reloads the settings from the storage.
        /// </summary>
        protected override async Task<R> ProcessRequest()
        {
            if (Core.BaseStorage == null)
            {
                Logger.Info(DEBUG_TAG, "Creating storage");
                BaseSQLiteStorage storage = new BaseSQLiteStorage(Core.Analytics);
                // The SQLite of this build (sqlite-net-pcl's e_sqlite3) has no SQLCipher, so the
                // database file cannot be encrypted.
                await storage.Initialize(Core.Analytics, BaseSQLiteStorage.DATABASE_FILENAME, false);
                Core.BaseStorage = new MemoryCachingSQLiteStorageWrapper(storage);
            }

            if (Core.Settings == null)
            {
                Core.Settings = new SettingsManager(new SettingsStorage(Core.BaseStorage));
            }

            Logger.Info(DEBUG_TAG, "Loading settings");
            await Core.Settings.Initialize();

            if (Core.SpecialFeatures == null)
            {
                Core.SpecialFeatures = new SpecialFeatures(Core.Settings);
            }

            return new R();
        }

        protected void LogDeviceInfo()
        {
            Logger.Info(DEBUG_TAG, $"Device: {SharedEssentials.GetDeviceInfo.Manufacturer} {SharedEssentials.GetDeviceInfo.Model}, {SharedEssentials.GetDeviceInfo.DeviceType}, version {SharedEssentials.GetDeviceInfo.VersionString}");

            OperatingSystemInformation operatingSystem = Core.NativeImplementations.GetOperatingSystem();
            Logger.Info(DEBUG_TAG, $"Operating system: {operatingSystem.Base} {operatingSystem.ReleaseVer} (SDK {operatingSystem.SDKInt}, security patch {operatingSystem.SecurityPatch}, build {operatingSystem.Id} {operatingSystem.Incremental})");
            Logger.Info(DEBUG_TAG, $"App version {Core.AppVersion}, installed from {Core.NativeImplementations.GetInstallationSourceType()}");
        }

        protected void TrackBatteryInfo()
        {
            BatteryInformation batteryInformation = Core.NativeImplementations.GetBatteryInfo();
            Dictionary<string, string> batteryProperties = new Dictionary<string, string>
            {
                { nameof(BatteryInformation.IsDeviceIdle), batteryInformation.IsDeviceIdle.ToString() },
                { nameof(BatteryInformation.IsIgnoringBatteryOptimize), batteryInformation.IsIgnoringBatteryOptimize.ToString() },
                { nameof(BatteryInformation.IsInPowerSavingMode), batteryInformation.IsInPowerSavingMode.ToString() },
                { nameof(BatteryInformation.IsInteractive), batteryInformation.IsInteractive.ToString() },
                { nameof(BatteryInformation.IsSustainedPerformance), batteryInformation.IsSustainedPerformance.ToString() },
                { nameof(BatteryInformation.IsWakeLockLevelSuppported), batteryInformation.IsWakeLockLevelSuppported.ToString() }
            };
            Logger.Info(DEBUG_TAG, "Battery information: " + string.Join(", ", batteryProperties));
            Core.Analytics.TrackEvent("Battery information", batteryProperties);
        }
    }
}
