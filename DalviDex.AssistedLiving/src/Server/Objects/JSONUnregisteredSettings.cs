/*
 * Internal JSON shape holding a UsedLockProtocols integer and mobile-phone data, both bound
 * through JsonProperty on internal properties.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.Server.Objects
{
    internal class JSONUnregisteredSettings
    {
        [JsonProperty("UsedLockProtocols")]
        internal int UsedLockProtocols { get; set; }

        [JsonProperty("MobilePhone")]
        internal JSONMobilePhone MobilePhone { get; set; }
    }
}
