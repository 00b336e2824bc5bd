using System;

namespace SharedCore.Settings.Model
{
    /// <summary>
    /// One setting kept per resource (logged-in user): its storage key, name, default value and
    /// value type.
    /// </summary>
    public class ResourceSettingType
    {
        public ResourceSettingType(string settingKey, string name, object defaultValue, Type type)
        {
            SettingKey = settingKey;
            Name = name;
            DefaultValue = defaultValue;
            Type = type;
        }

        public string SettingKey { get; } = string.Empty;

        public string Name { get; } = string.Empty;

        public object DefaultValue { get; }

        public Type Type { get; } = typeof(string);
    }
}
