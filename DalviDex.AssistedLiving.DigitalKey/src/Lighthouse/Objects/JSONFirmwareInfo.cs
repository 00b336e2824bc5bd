/*
 * One entry of a firmware listing: Id feeds GetFirmwareFile and Name determines the content type;
 * absent fields stay empty strings.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.DigitalKey.Lighthouse.Objects
{
    public class JSONFirmwareInfo
    {
        [JsonProperty("Id")]
        public string Id { get; set; } = string.Empty;

        [JsonProperty("Name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty("Description")]
        public string Description { get; set; } = string.Empty;

    }
}
