using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Server.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Response
{
    /// <summary>
    /// Locks of the user's organizations, or the disconnected locks.
    /// </summary>
    internal class JsonLocksResponse
    {
        [JsonProperty("Locks")]
        public List<JsonLock> Locks { get; set; } = new List<JsonLock>();
    }
}
