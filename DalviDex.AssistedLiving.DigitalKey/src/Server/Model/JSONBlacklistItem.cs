/*
 * Carries a lock blacklist between the domain LockBlacklist and JSON. Version, content and lock id
 * are copied on top of the identity fields that the base type maps. In both directions the base
 * mapping runs first, and the method stops with false if it fails.
 */
using System;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Server.Objects;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    internal class JSONBlacklistItem : JsonIdentifiableObject
    {
        [JsonProperty("Version")]
        internal int Version { get; set; }
        [JsonProperty("Content")]
        internal string Content { get; set; } = string.Empty;
        [JsonProperty("LockId")]
        internal string LockId { get; set; } = string.Empty;

        /// <summary>
        /// An argument that is not a LockBlacklist yields false, but only after the base mapping
        /// has already run on it.
        /// </summary>
        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;

            if (modelObject is LockBlacklist blacklist)
            {
                Version = blacklist.Version;
                Content = blacklist.Content;
                LockId = blacklist.LockId;
                return true;
            }

            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;

            if (modelObject is LockBlacklist blacklist)
            {
                blacklist.Version = Version;
                blacklist.Content = Content;
                blacklist.LockId = LockId;
                return true;
            }

            return false;
        }
    }
}
