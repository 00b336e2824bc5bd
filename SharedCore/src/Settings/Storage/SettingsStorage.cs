/*
 * Reads and writes core and resource settings through an IBaseSQLiteStorage. Rows are found by a
 * predicate on the key, plus the resource id for resource settings, and inserted or updated using
 * the same match. The store methods report success as whether a row came back.
 */
using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.Settings.Model;
using SharedCore.Settings.Storage.SQLite;
using SharedCore.Storage.BaseSQLite;

namespace SharedCore.Settings.Storage
{
    /// <summary>
    /// Keeps core and resource settings in two tables of the shared SQLite storage.
    /// </summary>
    public class SettingsStorage : ISettingsStorage
    {
        private const string DEBUG_TAG = "SettingsStorage";

        private readonly IBaseSQLiteStorage storage;

        public SettingsStorage(IBaseSQLiteStorage storage)
        {
            this.storage = storage;
        }

        public async Task<bool> ClearSettings()
        {
            Logger.Info(DEBUG_TAG, "Clearing all settings");
            // The core table is cleared before the resource table. The method returns true
            // whenever both awaits finish, because neither result is checked.
            await storage.ClearTable<SQLiteCoreSetting, CoreSetting>();
            await storage.ClearTable<SQLiteResourceSetting, ResourceSetting>();
            return true;
        }

        public Task<CoreSetting> GetCoreSetting(string settingKey)
        {
            return storage.FindAndExtractObject<SQLiteCoreSetting, CoreSetting>(x => x.Key == settingKey);
        }

        public Task<ResourceSetting> GetResourceSetting(string resourceId, string settingKey)
        {
            // Both ResourceId and Key must match, which mirrors the two-column unique index on the
            // resource rows.
            return storage.FindAndExtractObject<SQLiteResourceSetting, ResourceSetting>(x => x.ResourceId == resourceId && x.Key == settingKey);
        }

        public async Task<bool> StoreCoreSetting(CoreSetting setting)
        {
            // The key is copied into a local first, so the predicate captures the value read here
            // rather than the setting object.
            var key = setting.Key;
            var row = await storage.InsertOrUpdateObject<SQLiteCoreSetting, CoreSetting>(setting, x => x.Key == key);
            return row != null;
        }

        public async Task<bool> StoreResourceSetting(ResourceSetting setting)
        {
            var resourceId = setting.ResourceId;
            var key = setting.Key;
            var row = await storage.InsertOrUpdateObject<SQLiteResourceSetting, ResourceSetting>(setting, x => x.ResourceId == resourceId && x.Key == key);
            return row != null;
        }
    }
}
