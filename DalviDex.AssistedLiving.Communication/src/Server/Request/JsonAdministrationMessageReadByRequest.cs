/*
 * SubmitReport serializes this with JsonConvert to form the body naming the resource that read the
 * message.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.Communication.Server.Request
{
    /// <summary>
    /// Body of PUT ResourceMessages/{id}/Read.
    /// </summary>
    internal class JsonAdministrationMessageReadByRequest
    {
        [JsonProperty(PropertyName = "ResourceId")]
        public string ResourceId { get; set; } = string.Empty;
    }
}
