/*
 * Request body carrying one SamlToken string; JsonProperty makes Newtonsoft include this internal
 * property.
 */
using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Request
{
  internal class JSONSamlLoginRequest
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The saml token.</value>
   [JsonProperty(PropertyName = "SamlToken")]
    internal string SamlToken { get; set; } = string.Empty;
  }
}
