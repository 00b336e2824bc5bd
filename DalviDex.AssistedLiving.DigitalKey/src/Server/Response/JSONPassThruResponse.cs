using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Response
{
    /// <summary>
    /// Online passthru code for a lock challenge, as a base64 string.
    /// </summary>
    internal class JSONPassThruResponse
    {
        [JsonProperty("Passthru")]
        public string Passthru { get; set; } = string.Empty;
    }
}
