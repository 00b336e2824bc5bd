using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Server.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Response
{
    /// <summary>
    /// Locks whose battery has the status asked for.
    /// </summary>
    internal class JsonLocksBatteryStatusResponse
    {
        [JsonProperty("Locks")]
        public List<JsonIdentifiableBatteryStatus> Locks { get; set; } = new List<JsonIdentifiableBatteryStatus>();
    }
}
