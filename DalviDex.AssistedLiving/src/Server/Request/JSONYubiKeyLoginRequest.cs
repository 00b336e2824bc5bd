using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Request
{
  /// <summary>
  /// Password login plus a one-time code from a hardware key; all three values are sent in one
  /// request.
  /// </summary>
  internal class JSONYubiKeyLoginRequest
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

    /// <summary>
    /// Gets or sets the yubico otp.
    /// </summary>
    /// <value>The yubico otp.</value>
    [JsonProperty(PropertyName = "YubicoOTP")]
    internal string YubicoOTP { get; set; } = string.Empty;
  }
}
