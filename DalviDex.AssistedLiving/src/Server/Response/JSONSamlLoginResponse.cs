/*
 * Adds a ResourceId string to JSONLoginResponse, serialized under the key ResourceId next to the
 * base type's fields.
 */
using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Response
{
  internal class JSONSamlLoginResponse : JSONLoginResponse
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The resource identifier.</value>
    [JsonProperty(PropertyName = "ResourceId")]
    internal string ResourceId { get; set; } = string.Empty;
  }
}
