/*
 * Request body holding one SessionId string; JsonProperty lets Newtonsoft serialize this internal
 * property.
 */
using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Request
{
  internal class JSONSithsLoginRequest
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The session identifier.</value>
    [JsonProperty(PropertyName = "SessionId")]
    internal string SessionId { get; set; } = string.Empty;
  }
}
