/*
 * Wraps the File object of a file response; File stays null when the JSON lacks it.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Lighthouse.Objects;

namespace DalviDex.AssistedLiving.DigitalKey.Lighthouse.Response
{
    public class JSONFirmwareFileResponse
    {
        [JsonProperty("File")]
        public JSONFirmwareFile File { get; set; }
    }
}
