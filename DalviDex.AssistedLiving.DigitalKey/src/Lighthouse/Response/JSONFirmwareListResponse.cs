/*
 * Listing of firmware entries; Files starts as an empty list, so a response without it iterates
 * nothing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Lighthouse.Objects;

namespace DalviDex.AssistedLiving.DigitalKey.Lighthouse.Response
{
    public class JSONFirmwareListResponse
    {
        [JsonProperty("Files")]
        public List<JSONFirmwareInfo> Files { get; set; } = new List<JSONFirmwareInfo>();
    }
}
