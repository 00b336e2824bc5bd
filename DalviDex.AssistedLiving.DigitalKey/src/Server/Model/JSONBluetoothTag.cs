/*
 * Maps a Bluetooth tag between the domain BluetoothTag and JSON. The model's DeviceAddress travels
 * under the name BluetoothAddress, and the transport enum travels as an integer. Both methods map
 * the identity base first and return false if that fails or the object is not a BluetoothTag.
 */
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Server.Objects;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    internal class JSONBluetoothTag : JsonIdentifiableObject
    {
        [JsonProperty("BluetoothAddress")]
        internal string BluetoothAddress { get; set; } = string.Empty;
        [JsonProperty("SerialNumber")]
        internal string SerialNumber { get; set; } = string.Empty;
        /// <summary>
        /// MapToModel casts this integer back to LockTransportType. C# accepts any integer in that
        /// cast, so a number with no named member is stored unchanged and raises no error.
        /// </summary>
        [JsonProperty("Transport")]
        internal int Transport { get; set; }
        [JsonProperty("ClientId")]
        internal string ClientId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;

            if (modelObject is BluetoothTag tag)
            {
                BluetoothAddress = tag.DeviceAddress;
                SerialNumber = tag.SerialNumber;
                Transport = (int)tag.Transport;
                ClientId = tag.ClientId;
                return true;
            }

            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;

            if (modelObject is BluetoothTag tag)
            {
                tag.DeviceAddress = BluetoothAddress;
                tag.SerialNumber = SerialNumber;
                tag.Transport = (LockTransportType)Transport;
                tag.ClientId = ClientId;

                return true;
            }

            return false;
        }
    }
}
