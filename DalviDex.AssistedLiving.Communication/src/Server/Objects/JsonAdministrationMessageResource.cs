using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.Communication.Server.Objects
{
    /// <summary>
    /// A receiver or reader of an administration message: {"ResourceId"}.
    /// </summary>
    internal class JsonAdministrationMessageResource
    {
        [JsonProperty(PropertyName = "ResourceId")]
        public string ResourceId { get; set; } = string.Empty;
    }
}
