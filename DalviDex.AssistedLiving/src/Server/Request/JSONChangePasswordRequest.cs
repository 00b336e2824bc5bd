using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Request
{
  /// <summary>
  /// Both fields are sent as typed, and nothing here checks that they match.
  /// </summary>
  internal class JSONChangePasswordRequest
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The new password.</value>
    [JsonProperty(PropertyName = "NewPassword")]
    public string NewPassword { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The confirmed new password.</value>
    [JsonProperty(PropertyName = "ConfirmedNewPassword")]
    public string ConfirmedNewPassword { get; set; } = string.Empty;
  }
}
