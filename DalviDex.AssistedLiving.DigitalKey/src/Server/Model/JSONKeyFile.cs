/*
 * Maps a KeyFile's version and content to and from JSON, after the identifiable base has mapped
 * its own fields. Any other object type gives false.
 */
using System;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Server.Objects;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    internal class JSONKeyFile : JsonIdentifiableObject
    {
        [JsonProperty("Version")]
        internal int Version { get; set; }
        [JsonProperty("Content")]
        internal string Content { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;

            if (modelObject is KeyFile file)
            {
                Version = file.Version;
                Content = file.Content;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Base fields are written before the type check, so a non-KeyFile argument can be partly
        /// updated while false is returned.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;

            if (modelObject is KeyFile file)
            {
                file.Version = Version;
                file.Content = Content;
                return true;
            }

            return false;
        }
    }
}
