using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Server.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Response
{
    /// <summary>
    /// Bluetooth tags of the clients of the organizations asked for.
    /// </summary>
    internal class JSONBluetoothTagsResponse
    {
        [JsonProperty("BluetoothTags")]
        public List<JSONBluetoothTag> BluetoothTags { get; set; } = new List<JSONBluetoothTag>();
    }
}
