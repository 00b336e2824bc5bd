using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Request
{
  /// <summary>
  /// Body for creating a client message. WrittenAt is carried as text, so the sender must format it
  /// as the server expects, as JsonClientMessage does with an ISO 8601 UTC string.
  /// </summary>
  internal class JsonCreateClientMessageRequest
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The resource identifier.</value>
    [JsonProperty(PropertyName = "ResourceId")]
    public string ResourceId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The client identifier.</value>
    [JsonProperty(PropertyName = "ClientId")]
    public string ClientId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The written at.</value>
    [JsonProperty(PropertyName = "WrittenAt")]
    public string WrittenAt { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The text.</value>
    [JsonProperty(PropertyName = "Text")]
    public string Text { get; set; } = string.Empty;
  }
}
