/*
 * Request body with one CallbackUrl string; JsonProperty lets Newtonsoft read and write this
 * internal property.
 */
using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Request
{
  internal class JSONSithsBeginSessionRequest
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The callback URL.</value>
    [JsonProperty(PropertyName = "CallbackUrl")]
    internal string CallbackUrl { get; set; } = string.Empty;
  }
}
