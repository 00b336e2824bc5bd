/*
 * Top-level shape of the online answer. GetOnlineResources maps each entry of OnlineResources to a
 * status mapping.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Communication.Server.Objects;

namespace DalviDex.AssistedLiving.Communication.Server.Response
{
    internal class JsonOnlineResourcesResponse
    {
        [JsonProperty("OnlineResources")]
        public List<JsonResourceOnlineStatus> OnlineResources { get; set; } = new List<JsonResourceOnlineStatus>();
    }
}
