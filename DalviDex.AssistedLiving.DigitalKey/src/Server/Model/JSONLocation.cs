/*
 * Maps a lock location between the domain Location and JSON. The fields are placement,
 * description, address, zip code and city. Reading from JSON also builds the model's Fullname from
 * the placement and address. Both directions run the identity base mapping first and return false
 * if it fails or the object is not a Location.
 */
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Server.Objects;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    public class JSONLocation : JsonIdentifiableObject
    {
        [JsonProperty("LockPlacement")]
        internal string LockPlacement { get; set; } = string.Empty;
        [JsonProperty("Description")]
        internal string Description { get; set; } = string.Empty;
        [JsonProperty("Address")]
        internal string Address { get; set; } = string.Empty;
        [JsonProperty("ZipCode")]
        internal string ZipCode { get; set; } = string.Empty;
        [JsonProperty("City")]
        internal string City { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;

            if (modelObject is Location location)
            {
                LockPlacement = location.LockPlacement;
                Description = location.Description;
                Address = location.Address;
                ZipCode = location.ZipCode;
                City = location.City;
                return true;
            }

            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;

            if (modelObject is Location location)
            {
                location.LockPlacement = LockPlacement;
                location.Description = Description;
                location.Address = Address;
                location.ZipCode = ZipCode;
                location.City = City;

                // Fullname is derived rather than sent. For example, placement "Entrance" and
                // address "Block B" give "Entrance (Block B)". Two empty strings give " ()", and a
                // null piece shows as empty text.
                location.Fullname = $"{LockPlacement} ({Address})";
                return true;
            }

            return false;
        }
    }
}
