/*
 * Converts a LockKey to and from its JSON form, carrying the lock id and the creation and expiry
 * times of its accesses as strings. Each mapping first runs the JsonIdentifiableObject base
 * mapping. It returns false if that fails or if the object is not a LockKey, so callers must check
 * the result before trusting the fields.
 */
using System.Collections.Generic;
using DalviDex.AssistedLiving.DigitalKey.Model;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Server.Objects;
using SharedCore.Helpers;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    /// <summary>
    ///     This is a Json version of the lock key, that includes its accesses.
    /// </summary>
    internal class JSONLockKey : JsonIdentifiableObject
    {
        /// <summary>
        /// These internal properties still serialize because Newtonsoft includes non-public members
        /// marked with JsonProperty.
        /// </summary>
        [JsonProperty("LockId")]
        internal string LockId { get; set; } = string.Empty;

        [JsonProperty("AccessesCreatedAt")]
        internal string AccessesCreatedAt { get; set; } = string.Empty;

        [JsonProperty("AccessesExpiresAt")]
        internal string AccessesExpiresAt { get; set; } = string.Empty;

        [JsonProperty("Accesses")]
        internal List<JSONAccessItem> Accesses { get; set; } = new List<JSONAccessItem>();

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
                return false;

            if (modelObject is LockKey key)
            {
                LockId = key.LockId;
                // Both timestamps are written with the same DateTimeHandler formatting helper.
                AccessesCreatedAt = DateTimeHandler.GetISO8601UTCString(key.AccessesCreatedAt);
                AccessesExpiresAt = DateTimeHandler.GetISO8601UTCString(key.AccessesExpiresAt);
                return true;
            }

            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
                return false;

            if (modelObject is LockKey key)
            {
                key.LockId = LockId;
                // The two timestamps are read back through different DateTimeHandler helpers:
                // creation time through GetDateTimeFromString and expiry time through
                // GetUTCDateTimeFromISO8601UTCString. Their parsing rules can therefore differ.
                key.AccessesCreatedAt = DateTimeHandler.GetDateTimeFromString(AccessesCreatedAt);
                key.AccessesExpiresAt = DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(AccessesExpiresAt);
                return true;
            }

            return false;
        }
    }
}
