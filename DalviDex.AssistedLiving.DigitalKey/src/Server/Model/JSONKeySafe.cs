/*
 * Maps a key safe's description between the domain KeySafe and JSON, on top of the identity fields
 * handled by the base type.
 */
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Server.Objects;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    public class JSONKeySafe : JsonIdentifiableObject
    {
        [JsonProperty("Description")]
        internal string Description { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;

            if (modelObject is KeySafe keysafe)
            {
                Description = keysafe.Description;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes Description into both Description and Fullname, so the model's display name
        /// follows the description. MapFromModel reads only Description back.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;

            if (modelObject is KeySafe keysafe)
            {
                keysafe.Description = Description;
                keysafe.Fullname = Description;
                return true;
            }

            return false;
        }
    }
}
