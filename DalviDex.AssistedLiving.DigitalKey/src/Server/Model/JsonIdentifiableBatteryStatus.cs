/*
 * Adds a JSON Id to the battery status response, so a status can be matched to an identified item.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Server.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    public class JsonIdentifiableBatteryStatus : JsonBatteryStatusResponse
    {
        [JsonProperty("Id")]
        public string Id { get; set; } = string.Empty;
    }
}
