/*
 * Carries an NFC tag between the NFCTag model and JSON, in both directions. Each direction lets
 * the base class map its fields first and stops with false if that fails; only then are ClientId,
 * SerialNumber and DeviceAddress copied, and true comes back only for an NFCTag.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Model
{
    /// <summary>
    /// A Json object representing an <see cref="NFCTag"/>.
    /// </summary>
    public class JSONNFCTag : JsonIdentifiableObject
    {
        [JsonProperty("ClientId")]
        public string ClientId { get; set; } = string.Empty;
        [JsonProperty("SerialNumber")]
        public string SerialNumber { get; set; } = string.Empty;
        [JsonProperty("DeviceAddress")]
        public string DeviceAddress { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            // For any other type the result is false even though the base mapping may already have
            // run.
            if (modelObject is NFCTag nFCTag)
            {
                this.ClientId = nFCTag.ClientId;
                this.SerialNumber = nFCTag.SerialNumber;
                this.DeviceAddress = nFCTag.DeviceAddress;
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            if (modelObject is NFCTag nFCTag)
            {
                // The three tag fields overwrite whatever the model held, including with empty
                // strings.
                nFCTag.ClientId = this.ClientId;
                nFCTag.SerialNumber = this.SerialNumber;
                nFCTag.DeviceAddress = this.DeviceAddress;
                return true;
            }
            return false;
        }
    }
}
