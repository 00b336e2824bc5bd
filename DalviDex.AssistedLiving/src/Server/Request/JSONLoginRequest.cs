using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Request
{
  /// <summary>
  /// Newtonsoft serializes these internal members only because they carry JsonProperty; without the
  /// attribute they would be skipped.
  /// </summary>
  internal class JSONLoginRequest
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The name of the login.</value>
    [JsonProperty(PropertyName = "LoginName")]
    internal string LoginName { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the password.
    /// </summary>
    /// <value>The password.</value>
    [JsonProperty(PropertyName = "Password")]
    internal string Password { get; set; } = string.Empty;
  }
}
