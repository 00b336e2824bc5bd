/*
 * Maps an OfflinePassthru to and from JSON, carrying only its Content string beside the base
 * identifiable fields. Both directions return false if the base mapping fails or the object is of
 * another type.
 */
using DalviDex.AssistedLiving.DigitalKey.Model;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Server.Objects;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    internal class JSONOfflinePassthru : JsonIdentifiableObject
    {
        [JsonProperty("Content")]
        internal string Content { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
                return false;

            if (modelObject is OfflinePassthru passthru)
            {
                Content = passthru.Content;
                return true;
            }

            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
                return false;

            if (modelObject is OfflinePassthru passthru)
            {
                // LockId and ObjectId are reset to empty after the base mapping has run, so no
                // value they held survives this call.
                passthru.Content = Content;
                passthru.LockId = string.Empty;
                passthru.ObjectId = string.Empty;
                return true;
            }

            return false;
        }
    }
}
