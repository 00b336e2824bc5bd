using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Request
{
  /// <summary>
  /// DeviceId is an int here, while other requests carry device ids as strings. Platform is an
  /// enum, so it is written as its number unless a converter says otherwise.
  /// </summary>
  internal class JsonRegisterForNotificationsRequest
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The device identifier.</value>
    [JsonProperty(PropertyName = "DeviceId")]
    internal int DeviceId { get; set; }

    /// <summary>
    ///
    /// </summary>
    /// <value>The platform.</value>
    [JsonProperty(PropertyName = "Platform")]
    internal SharedCore.Helpers.Platform Platform { get; set; }

    /// <summary>
    ///
    /// </summary>
    /// <value>The registration identifier.</value>
    [JsonProperty(PropertyName = "RegistrationIdentifier")]
    internal string RegistrationIdentifier { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The push channel.</value>
    [JsonProperty(PropertyName = "PushChannel")]
    internal string PushChannel { get; set; } = string.Empty;
  }
}
