using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Server.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Response
{
    /// <summary>
    /// Key file of one lock; null when the lock has none.
    /// </summary>
    internal class JSONKeyfileResponse
    {
        [JsonProperty("KeyFile")]
        public JSONKeyFile KeyFile { get; set; }
    }
}
