/*
 * Holds the "Permissions" array returned by GetPermissions, starting empty so an absent field
 * leaves no null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DalviDex.AssistedLiving.Server.Objects;

namespace DalviDex.AssistedLiving.Server.Response
{
    internal class JSONPermissionsResponse
    {
        [JsonProperty("Permissions")]
        public List<JSONPermission> Permissions { get; set; } = new List<JSONPermission>();
    }
}
