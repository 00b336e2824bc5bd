/*
 * Persists core settings by key and resource settings by resource id and key; clear and store
 * report success as a bool.
 */
using SharedCore.Settings.Model;
using System.Threading.Tasks;

namespace SharedCore.Settings.Storage
{
    public interface ISettingsStorage
    {
        Task<bool> ClearSettings();
        Task<CoreSetting> GetCoreSetting(string settingKey);
        Task<ResourceSetting> GetResourceSetting(string resourceId, string settingKey);
        Task<bool> StoreCoreSetting(CoreSetting setting);
        Task<bool> StoreResourceSetting(ResourceSetting setting);
    }
}
