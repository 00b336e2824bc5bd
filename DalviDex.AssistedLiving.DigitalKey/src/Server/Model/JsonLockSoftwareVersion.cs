/*
 * Holds a version's major, minor and revision as strings. JsonLock fills them by stringifying
 * version parts and reads them back through SoftwareVersion.Build.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    public class JSONLockSoftwareVersion
    {
        [JsonProperty("Major")]
        public string Major { get; set; } = string.Empty;

        [JsonProperty("Minor")]
        public string Minor { get; set; } = string.Empty;

        [JsonProperty("Revision")]
        public string Revision { get; set; } = string.Empty;
    }
}
