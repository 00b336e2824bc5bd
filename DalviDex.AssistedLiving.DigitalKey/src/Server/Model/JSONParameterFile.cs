/*
 * Plain JSON container for a named, versioned list of lock parameters. It has no mapping logic of
 * its own, and Parameters starts as an empty list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    internal class JSONParameterFile
    {
        [JsonProperty("Version")]
        internal int Version { get; set; }

        [JsonProperty("Name")]
        internal string Name { get; set; } = string.Empty;

        [JsonProperty("Parameters")]
        internal List<JSONLockParameter> Parameters { get; set; } = new List<JSONLockParameter>();
    }
}
