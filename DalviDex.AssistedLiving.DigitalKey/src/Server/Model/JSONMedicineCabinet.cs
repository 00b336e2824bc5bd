/*
 * Maps a MedicineCabinet to and from JSON, where only its description travels beside the base
 * identifiable fields. Both directions return false if the base mapping fails or the object is not
 * a MedicineCabinet.
 */
using DalviDex.AssistedLiving.DigitalKey.Model;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Server.Objects;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    public class JSONMedicineCabinet : JsonIdentifiableObject
    {
        /// <summary>
        /// Internal, yet still serialized, because Newtonsoft includes non-public members marked
        /// with JsonProperty.
        /// </summary>
        [JsonProperty("Description")]
        internal string Description { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
                return false;

            if (modelObject is MedicineCabinet medicineCabinet)
            {
                Description = medicineCabinet.Description;
                return true;
            }

            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
                return false;

            if (modelObject is MedicineCabinet medicineCabinet)
            {
                // The single server description fills both Description and Fullname, so after a
                // successful mapping the model's full name equals its description.
                medicineCabinet.Description = Description;
                medicineCabinet.Fullname = Description;
                return true;
            }

            return false;
        }
    }
}
