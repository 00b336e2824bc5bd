/*
 * Carries one downloaded firmware file's content and metadata; fields absent from the JSON stay
 * empty strings rather than null.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.DigitalKey.Lighthouse.Objects
{
    public class JSONFirmwareFile
    {
        [JsonProperty("Content")]
        public string Content { get; set; } = string.Empty;

        [JsonProperty("ContentType")]
        public string ContentType { get; set; } = string.Empty;

        [JsonProperty("ContentLength")]
        public string ContentLength { get; set; } = string.Empty;
    }
}
