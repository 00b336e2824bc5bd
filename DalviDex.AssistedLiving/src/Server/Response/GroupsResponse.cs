/*
 * Holds the "Groups" array of a server reply, starting as an empty list so an absent field leaves
 * no null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DalviDex.AssistedLiving.Server.Objects;

namespace DalviDex.AssistedLiving.Server.Response
{
    public class GroupsResponse
    {
        [JsonProperty("Groups")]
        public List<JSONGroup> Groups { get; set; } = new List<JSONGroup>();
    }
}
