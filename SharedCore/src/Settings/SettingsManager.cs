/*
 * Holds the registered setting types and their current values in concurrent dictionaries keyed by
 * setting key, one pair for core settings and one pair for per-resource settings. Registering or
 * reloading a setting reads its stored text through ISettingsStorage and turns it into the
 * setting's type. When nothing is stored or the text does not parse, the default is used. An
 * update converts the value, stores it, then refreshes the cache and raises the change event only
 * when the value differs. The cached resource values belong to the resource last passed to
 * LoadResourceSettings. ClearSettings wipes the storage and resets the caches to defaults.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Settings.Model;
using SharedCore.Settings.Storage;

namespace SharedCore.Settings
{
    /// <summary>
    /// Keeps the value of every registered setting in memory and writes changes through to the
    /// storage. Values are stored as text: strings as they are, everything else as JSON. Reading a
    /// setting that was never registered throws; updating one registers it.
    /// </summary>
    public class SettingsManager : ISettingsManager
    {
        private const string DEBUG_TAG = "SettingsManager";

        /// <summary>
        /// Every key in coreSettings also has an entry here, because each path that writes a value
        /// registers the type as well.
        /// </summary>
        private readonly ConcurrentDictionary<string, CoreSettingType> coreSettingTypes = new ConcurrentDictionary<string, CoreSettingType>();
        private readonly ConcurrentDictionary<string, object> coreSettings = new ConcurrentDictionary<string, object>();

        private readonly ConcurrentDictionary<string, ResourceSettingType> resourceSettingTypes = new ConcurrentDictionary<string, ResourceSettingType>();
        /// <summary>
        /// Holds the values of the loaded resource only; its keys match resourceSettingTypes.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> resourceSettings = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// The resource whose settings GetResourceSetting reads, set by LoadResourceSettings.
        /// </summary>
        private string loadedResourceId;

        public event AsyncEventHandlerHelper.MultiAsyncEventHandler<CoreSettingType> CoreSettingChanged;
        public event AsyncEventHandlerHelper.MultiAsyncEventHandler<ResourceSettingType> ResourceSettingChanged;

        public SettingsManager(ISettingsStorage storage)
        {
            Storage = storage;
        }

        public ISettingsStorage Storage { get; }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Registers the settings of the core itself (SharedSettingTypes).
        /// </summary>
        public async Task<bool> Initialize()
        {
            Logger.Info(DEBUG_TAG, "Initializing settings");

            // Only public fields whose value is a CoreSettingType are registered. Each
            // registration awaits one storage read.
            foreach (var field in typeof(SharedSettingTypes).GetFields())
            {
                if (field.GetValue(null) is CoreSettingType coreSettingType)
                {
                    await RegisterCoreSetting(coreSettingType);
                }
            }

            IsInitialized = true;
            return true;
        }

        public async Task RegisterCoreSetting(CoreSettingType coreSetting)
        {
            // Registering a key again replaces its type and reloads the value from storage,
            // discarding the cached one.
            coreSettingTypes[coreSetting.SettingKey] = coreSetting;
            coreSettings[coreSetting.SettingKey] = await LoadCoreSettingValue(coreSetting);
        }

        public T GetCoreSetting<T>(CoreSettingType coreSetting)
        {
            // An unregistered key throws InitNotCompleted instead of yielding a default, so a read
            // before Initialize or registration fails loudly.
            if (!coreSettings.TryGetValue(coreSetting.SettingKey, out var value))
            {
                throw new SharedCoreException(SharedCoreErrorCode.InitNotCompleted, $"Core setting {coreSetting.SettingKey} is not registered");
            }

            // The cached value is converted on every read; for example, a cached int 5 read as
            // GetCoreSetting<string> gives "5".
            return (T)ConvertValue(value, typeof(T), default(T));
        }

        public async Task UpdateCoreSetting<T>(CoreSettingType coreSettingType, T settingsValue)
        {
            // GetOrAdd keeps a type that is already registered, so its Type and DefaultValue win
            // over those of the instance passed in; an unknown key is registered by this call.
            var registered = coreSettingTypes.GetOrAdd(coreSettingType.SettingKey, coreSettingType);
            // For example, updating an int setting with default 10 to null stores and caches 10.
            var value = ConvertValue(settingsValue, registered.Type, registered.DefaultValue);

            // Storage is written before the cache, so if StoreCoreSetting throws, the cache keeps
            // the old value and no event fires.
            await Storage.StoreCoreSetting(new CoreSetting { Key = registered.SettingKey, Value = Serialize(value, registered.Type) });

            // Equals compares boxed numbers, strings and enums by value, so storing the same value
            // again raises no event. A key new to the cache, or a type without value equality such
            // as a list, counts as changed.
            var changed = !coreSettings.TryGetValue(registered.SettingKey, out var oldValue) || !Equals(oldValue, value);
            coreSettings[registered.SettingKey] = value;

            if (changed)
            {
                await AsyncEventHandlerHelper.InvokeAllAsync(CoreSettingChanged, registered);
            }
        }

        /// <summary>
        /// Reads the stored value again without raising CoreSettingChanged, even when the value
        /// differs.
        /// </summary>
        public async Task ReloadCachedCoreSetting(CoreSettingType coreSettingType)
        {
            var registered = coreSettingTypes.GetOrAdd(coreSettingType.SettingKey, coreSettingType);
            coreSettings[registered.SettingKey] = await LoadCoreSettingValue(registered);
        }

        public async Task RegisteResourceSetting(ResourceSettingType resourceSettingType)
        {
            resourceSettingTypes[resourceSettingType.SettingKey] = resourceSettingType;
            // Before any LoadResourceSettings, loadedResourceId is null, so the value is the
            // default and storage is not read.
            resourceSettings[resourceSettingType.SettingKey] = await LoadResourceSettingValue(loadedResourceId, resourceSettingType);
        }

        public async Task LoadResourceSettings(string resourceId)
        {
            Logger.Debug(DEBUG_TAG, $"Loading settings of resource {resourceId}");
            loadedResourceId = resourceId;

            // ToList takes a snapshot so that registrations during the awaits do not disturb the
            // loop. Switching resources raises no ResourceSettingChanged.
            foreach (var resourceSettingType in resourceSettingTypes.Values.ToList())
            {
                resourceSettings[resourceSettingType.SettingKey] = await LoadResourceSettingValue(resourceId, resourceSettingType);
            }
        }

        public T GetResourceSetting<T>(ResourceSettingType resourceSettingType)
        {
            // A value exists as soon as the type is registered, even with no resource loaded, in
            // which case it is the default.
            if (!resourceSettings.TryGetValue(resourceSettingType.SettingKey, out var value))
            {
                throw new SharedCoreException(SharedCoreErrorCode.InitNotCompleted, $"Resource setting {resourceSettingType.SettingKey} is not registered");
            }

            return (T)ConvertValue(value, typeof(T), default(T));
        }

        /// <summary>
        /// Stores the value for the given resource; the cached value changes only when that
        /// resource is the loaded one.
        /// </summary>
        public async Task UpdateResourceSetting<T>(ResourceSettingType resourceSettingType, T settingsValue, string resourceId)
        {
            var registered = resourceSettingTypes.GetOrAdd(resourceSettingType.SettingKey, resourceSettingType);
            var value = ConvertValue(settingsValue, registered.Type, registered.DefaultValue);

            await Storage.StoreResourceSetting(new ResourceSetting { ResourceId = resourceId, Key = registered.SettingKey, Value = Serialize(value, registered.Type) });

            // For any other resource only the storage changes. A null resourceId counts as loaded
            // while no resource has been loaded.
            if (resourceId != loadedResourceId)
            {
                return;
            }

            var changed = !resourceSettings.TryGetValue(registered.SettingKey, out var oldValue) || !Equals(oldValue, value);
            resourceSettings[registered.SettingKey] = value;

            if (changed)
            {
                await AsyncEventHandlerHelper.InvokeAllAsync(ResourceSettingChanged, registered);
            }
        }

        /// <summary>
        /// Empties the storage and sets every setting back to its default, except the listed core
        /// settings, which keep their value and are stored again.
        /// </summary>
        public async Task<bool> ClearSettings(List<CoreSettingType> coreSettingsToPreserv = null)
        {
            // Preserved values are taken from the cache before the storage is cleared, which
            // erases their stored copies. Listed settings that are not registered are dropped.
            var preserved = (coreSettingsToPreserv ?? new List<CoreSettingType>())
                .Where(x => coreSettings.ContainsKey(x.SettingKey))
                .ToDictionary(x => x.SettingKey, x => coreSettings[x.SettingKey]);

            Logger.Info(DEBUG_TAG, $"Clearing settings, preserving {preserved.Count}");

            // When the storage cannot be cleared, nothing in memory changes.
            if (!await Storage.ClearSettings())
            {
                return false;
            }

            var changedSettings = new List<CoreSettingType>();

            foreach (var coreSettingType in coreSettingTypes.Values.ToList())
            {
                if (preserved.TryGetValue(coreSettingType.SettingKey, out var value))
                {
                    // Preserved settings are written back with their cached value and raise no
                    // event.
                    await Storage.StoreCoreSetting(new CoreSetting { Key = coreSettingType.SettingKey, Value = Serialize(value, coreSettingType.Type) });
                    continue;
                }

                // The default is converted with no fallback; for example, a null default for a
                // bool gives false.
                var defaultValue = ConvertValue(coreSettingType.DefaultValue, coreSettingType.Type, null);

                if (!coreSettings.TryGetValue(coreSettingType.SettingKey, out var oldValue) || !Equals(oldValue, defaultValue))
                {
                    changedSettings.Add(coreSettingType);
                }

                coreSettings[coreSettingType.SettingKey] = defaultValue;
            }

            foreach (var resourceSettingType in resourceSettingTypes.Values.ToList())
            {
                // Resource values are reset with no storage writes and no ResourceSettingChanged
                // events.
                resourceSettings[resourceSettingType.SettingKey] = ConvertValue(resourceSettingType.DefaultValue, resourceSettingType.Type, null);
            }

            // Events fire only after every core value is reset, so handlers see the state after
            // the whole clear.
            foreach (var changedSetting in changedSettings)
            {
                await AsyncEventHandlerHelper.InvokeAllAsync(CoreSettingChanged, changedSetting);
            }

            return true;
        }

        private async Task<object> LoadCoreSettingValue(CoreSettingType coreSettingType)
        {
            var stored = await Storage.GetCoreSetting(coreSettingType.SettingKey);
            return Deserialize(stored?.Value, coreSettingType.SettingKey, coreSettingType.Type, coreSettingType.DefaultValue);
        }

        private async Task<object> LoadResourceSettingValue(string resourceId, ResourceSettingType resourceSettingType)
        {
            // With no resource loaded, storage is not read and the default is used.
            var stored = resourceId == null ? null : await Storage.GetResourceSetting(resourceId, resourceSettingType.SettingKey);
            return Deserialize(stored?.Value, resourceSettingType.SettingKey, resourceSettingType.Type, resourceSettingType.DefaultValue);
        }

        private static string Serialize(object value, Type type)
        {
            if (type == typeof(string))
            {
                // Strings are stored unquoted and every other type as JSON; for example, true
                // becomes "true".
                return (string)value;
            }

            return JsonConvert.SerializeObject(value);
        }

        private static object Deserialize(string text, string settingKey, Type type, object defaultValue)
        {
            // Null text means no stored row or no stored value. An empty string is not null and,
            // for a type other than string, goes on to the JSON parse.
            if (text == null)
            {
                return ConvertValue(defaultValue, type, null);
            }

            if (type == typeof(string))
            {
                return text;
            }

            try
            {
                // A parse failure logs a warning and falls back to the default, so one corrupt
                // stored value does not stop registration.
                return JsonConvert.DeserializeObject(text, type);
            }
            catch (Exception e)
            {
                Logger.Warn(DEBUG_TAG, $"Stored value of {settingKey} is not a {type.Name}, using the default", e);
                return ConvertValue(defaultValue, type, null);
            }
        }

        /// <summary>
        /// Brings a value to the given type: enums from their name or number, other simple types
        /// through Convert. Null becomes the fallback (for a value type without fallback, its
        /// default).
        /// </summary>
        private static object ConvertValue(object value, Type type, object fallback)
        {
            if (value == null)
            {
                value = fallback;

                if (value == null)
                {
                    // For example, a null int with no fallback gives 0.
                    return type.IsValueType ? Activator.CreateInstance(type) : null;
                }
            }

            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            if (type == typeof(string))
            {
                return value.ToString();
            }

            if (type.IsEnum)
            {
                // Names are parsed ignoring case, so "high" matches a member High. Numbers go
                // through Enum.ToObject, which also accepts values the enum does not define.
                return value is string name ? Enum.Parse(type, name, true) : Enum.ToObject(type, value);
            }

            if (value is string text)
            {
                // The text is quoted as a JSON string and parsed, so Json.NET's conversion
                // applies; for example, "42" for an int setting gives 42.
                return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(text), type);
            }

            // Any other value, such as a long for an int setting, goes through Convert.ChangeType,
            // which throws when no conversion exists or the number is out of range.
            return Convert.ChangeType(value, type);
        }
    }
}
