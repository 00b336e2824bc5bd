/*
 * Holds the "ClientMessages" array returned by both GetClientMessages overloads, starting empty so
 * an absent field leaves no null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DalviDex.AssistedLiving.Server.Objects;

namespace DalviDex.AssistedLiving.Server.Response
{
    public class JsonClientMessagessResponse
    {
        [JsonProperty("ClientMessages")]
        public List<JsonClientMessage> ClientMessages { get; set; } = new List<JsonClientMessage>();
    }
}
