/*
 * Manages typed settings of two kinds: core settings keyed by CoreSettingType, and resource
 * settings keyed by ResourceSettingType and tied to a resource id, both backed by the exposed
 * ISettingsStorage. Each kind has a register call, a synchronous get, an asynchronous update and
 * its own change event.
 */
using SharedCore.Helpers;
using SharedCore.Settings.Model;
using SharedCore.Settings.Storage;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SharedCore.Settings
{
    public interface ISettingsManager
    {
        event AsyncEventHandlerHelper.MultiAsyncEventHandler<CoreSettingType> CoreSettingChanged;
        event AsyncEventHandlerHelper.MultiAsyncEventHandler<ResourceSettingType> ResourceSettingChanged;

        ISettingsStorage Storage { get; }

        Task<bool> ClearSettings(List<CoreSettingType> coreSettingsToPreserv = null);
        bool IsInitialized { get; }
        Task<bool> Initialize();

        Task RegisterCoreSetting(CoreSettingType coreSetting);

        T GetCoreSetting<T>(CoreSettingType coreSetting);
        Task UpdateCoreSetting<T>(CoreSettingType coreSettingType, T settingsValue);

        Task UpdateResourceSetting<T>(ResourceSettingType resourceSettingType, T settingsValue, string resourceId);

        /// <summary>
        /// Takes no resource id, unlike UpdateResourceSetting and LoadResourceSettings.
        /// </summary>
        T GetResourceSetting<T>(ResourceSettingType resourceSettingType);

        Task RegisteResourceSetting(ResourceSettingType resourceSettingType);

        Task LoadResourceSettings(string resourceId);

        Task ReloadCachedCoreSetting(CoreSettingType coreSettingType);
    }
}
