using System;

namespace SharedCore.Helpers
{
    public static class EnumUtils
    {
        /// <summary>
        /// The member with this name (any case) or number; defaultValue when there is none.
        /// </summary>
        public static T ParseEnum<T>(string value, T defaultValue) where T : struct, Enum
        {
            if (!string.IsNullOrWhiteSpace(value) && Enum.TryParse(value.Trim(), true, out T result) && Enum.IsDefined(typeof(T), result))
            {
                return result;
            }

            return defaultValue;
        }

        /// <summary>
        /// The member with this number; defaultValue when there is none.
        /// </summary>
        public static T ParseEnum<T>(int value, T defaultValue) where T : struct, Enum
        {
            var result = (T)Enum.ToObject(typeof(T), value);
            return Enum.IsDefined(typeof(T), result) ? result : defaultValue;
        }
    }
}
