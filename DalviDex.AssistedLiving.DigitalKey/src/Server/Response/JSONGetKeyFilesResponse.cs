using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Server.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Response
{
    /// <summary>
    /// Key file and offline passthru of each lock.
    /// </summary>
    internal class JSONGetKeyFilesResponse
    {
        [JsonProperty("Locks")]
        public List<JSONKeyFileOfflinePassthruPair> Locks { get; set; } = new List<JSONKeyFileOfflinePassthruPair>();
    }
}
