/*
 * Top-level shape of the messages answer. GetAdministrationMessages maps each entry of
 * ResourceMessages to an AdministrationMessage.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Communication.Server.Objects;

namespace DalviDex.AssistedLiving.Communication.Server.Response
{
    internal class JsonAdministrationMessagesResponse
    {
        [JsonProperty("ResourceMessages")]
        public List<JsonAdministrationMessage> ResourceMessages { get; set; } = new List<JsonAdministrationMessage>();
    }
}
