/*
 * Groups a key file and an offline passthru under one Id for JSON. Neither object has an
 * initializer, so each stays null when its property is absent.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    internal class JSONKeyFileOfflinePassthruPair
    {
        [JsonProperty("Id")]
        internal string Id { get; set; } = string.Empty;
        [JsonProperty("KeyFile")]
        internal JSONKeyFile KeyFile { get; set; }
        [JsonProperty("Passthru")]
        internal JSONOfflinePassthru Passthru { get; set; }
    }
}
