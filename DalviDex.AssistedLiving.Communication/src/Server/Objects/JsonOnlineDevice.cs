/*
 * Reads one device of the devices answer and copies its name and phone number into an
 * OnlineDevice. MapToModel returns false when the base mapping fails or the target is another
 * type.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Communication.Model;
using DalviDex.AssistedLiving.Server.Objects;

namespace DalviDex.AssistedLiving.Communication.Server.Objects
{
    /// <summary>
    /// A device of GET Devices: {"Id", "Name", "Phonenumber"}.
    /// </summary>
    internal class JsonOnlineDevice : JsonIdentifiableObject
    {
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "Phonenumber")]
        public string Phonenumber { get; set; } = string.Empty;

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            if (modelObject is OnlineDevice onlineDevice)
            {
                // JSON nulls become empty strings, so the model's text fields are never null.
                onlineDevice.Name = Name ?? string.Empty;
                onlineDevice.Phonenumber = Phonenumber ?? string.Empty;
                return true;
            }
            return false;
        }
    }
}
