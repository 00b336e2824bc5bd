/*
 * Converts an access item between the domain AccessItem and its JSON form, copying the index and
 * content both ways. Newtonsoft includes these internal properties because they carry
 * JsonProperty.
 */
using System;
using SharedCore.Server.Json.Objects;
using DalviDex.AssistedLiving.DigitalKey.Model;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    internal class JSONAccessItem : JsonBaseObject
    {

        [JsonProperty("Index")]
        internal int Index { get; set; }

        [JsonProperty("Content")]
        internal string Content { get; set; } = string.Empty;

        /// <summary>
        /// Returns false without touching Index or Content when the base mapping fails or the
        /// object is not an AccessItem. The base call has already run by the time the type is
        /// checked.
        /// </summary>
        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;

            if (modelObject is AccessItem item)
            {
                Index = item.AccessItemIndex;
                Content = item.Content;
                return true;
            }

            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;

            if (modelObject is AccessItem item)
            {
                item.AccessItemIndex = Index;
                item.Content = Content;
                return true;
            }

            return false;
        }
    }
}
