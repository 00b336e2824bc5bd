using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Response
{
  /// <summary>
  /// Answer to a begun smart card session: its id, to send back in the login request, and the
  /// address to open.
  /// </summary>
  internal class JSONSithsBeginSessionResponse
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The session identifier.</value>
    [JsonProperty(PropertyName = "SessionId")]
    internal string SessionId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The redirect URL.</value>
    [JsonProperty(PropertyName = "RedirectUrl")]
    internal string RedirectUrl { get; set; } = string.Empty;
  }
}
