/*
 * Holds the "Clients" array of a server reply, starting as an empty list so an absent field leaves
 * no null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DalviDex.AssistedLiving.Server.Objects;

namespace DalviDex.AssistedLiving.Server.Response
{
    public class ClientsResponse
    {
        [JsonProperty("Clients")]
        public List<JsonClient> Clients { get; set; } = new List<JsonClient>();
    }
}
