/*
 * Maps a LockParameter to and from a JSON key/value entry with options and position. It implements
 * IMappedModelObject directly, so no base mapping runs first. Key, Options and Position copy
 * straight across, while the value travels as a string and is read back as an integer.
 */
using System;
using Newtonsoft.Json;
using SharedCore.Model.Mapper;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    internal class JSONLockParameter : IMappedModelObject
    {
        [JsonProperty("Key")]
        internal String Key { get; set; } = string.Empty;

        [JsonProperty("Value")]
        internal String Value { get; set; } = string.Empty;

        [JsonProperty("Options")]
        internal int Options { get; set; }

        [JsonProperty("Position")]
        internal int Position { get; set; }

        public virtual bool MapFromModel(object modelObject)
        {
            if (modelObject is LockParameter lockSetting)
            {
                Key = lockSetting.Key;
                // The model value is written as its string form, so 5 becomes "5".
                Value = lockSetting.Value.ToString() ?? "";
                Options = lockSetting.Options;
                Position = lockSetting.Position;
                return true;
            }

            return false;
        }

        public virtual bool MapToModel(object modelObject)
        {
            if (modelObject is LockParameter lockSetting)
            {
                lockSetting.Key = Key;
                lockSetting.Options = Options;
                lockSetting.Position = Position;
                // A case-insensitive "true" becomes 1. Anything else goes through int.TryParse,
                // which leaves 0 on failure, so "False", "" and "abc" all become 0 while "12"
                // becomes 12.
                int asInt;
                if (Value.Equals("true", StringComparison.CurrentCultureIgnoreCase)) // Some booleans are json "true".
                    asInt = 1;
                else
                    int.TryParse(Value, out asInt);
                lockSetting.Value = asInt;
                return true;
            }

            return false;
        }
    }
}
