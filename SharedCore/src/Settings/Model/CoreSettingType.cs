using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SharedCore.Settings.Model
{
    /// <summary>
    /// One app-wide setting: its storage key, name, default value and value type. Each module
    /// declares its settings as public static fields of a subclass; GetAll finds them. Two
    /// instances with the same key are the same setting.
    /// </summary>
    public class CoreSettingType
    {
        public CoreSettingType()
        {
        }

        public CoreSettingType(string settingKey, string name, object defaultValue, Type type)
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

        /// <summary>
        /// The public static fields of T that hold a T.
        /// </summary>
        public static IEnumerable<T> GetAll<T>() where T : CoreSettingType
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Select(f => f.GetValue(null))
                .OfType<T>()
                .ToList();
        }

        public override bool Equals(object obj)
        {
            return obj is CoreSettingType other && other.SettingKey == SettingKey;
        }

        public override int GetHashCode()
        {
            return SettingKey?.GetHashCode() ?? 0;
        }

        public static bool operator ==(CoreSettingType a, CoreSettingType b)
        {
            return a is null ? b is null : a.Equals(b);
        }

        public static bool operator !=(CoreSettingType a, CoreSettingType b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return SettingKey;
        }
    }
}
