using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Server.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Response
{
    /// <summary>
    /// Lock parameter files, one for each lock protocol; a protocol without a file is null.
    /// </summary>
    internal class JsonParameterFileResponse
    {
        [JsonProperty("Harald")]
        public JSONParameterFile Harald { get; set; }

        [JsonProperty("Tyra")]
        public JSONParameterFile Tyra { get; set; }
    }
}
