using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Server.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Response
{
    /// <summary>
    /// Key safes of the organizations asked for.
    /// </summary>
    internal class JSONKeysafesResponse
    {
        [JsonProperty("KeySafes")]
        public List<JSONKeySafe> KeySafes { get; set; } = new List<JSONKeySafe>();
    }
}
