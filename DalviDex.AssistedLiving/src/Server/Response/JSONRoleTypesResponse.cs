/*
 * Holds the "RoleTypes" array returned by GetRoleTypes, starting empty so an absent field leaves
 * no null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DalviDex.AssistedLiving.Server.Objects;

namespace DalviDex.AssistedLiving.Server.Response
{
    public class JSONRoleTypesResponse
    {
        [JsonProperty("RoleTypes")]
        public List<JSONRoleType> RoleTypes { get; set; } = new List<JSONRoleType>();
    }
}
