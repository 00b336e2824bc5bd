/*
 * Top-level shape of the devices answer. GetOnlineDevices maps each entry of Devices to an
 * OnlineDevice.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Communication.Server.Objects;

namespace DalviDex.AssistedLiving.Communication.Server.Response
{
    internal class JsonOnlineDevicesResponse
    {
        [JsonProperty("Devices")]
        public List<JsonOnlineDevice> Devices { get; set; } = new List<JsonOnlineDevice>();
    }
}
