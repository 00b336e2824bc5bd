using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Request
{
  /// <summary>
  /// Registration data for this device; every field defaults to an empty string, so none is sent as
  /// null.
  /// </summary>
  internal class JSONDeviceRegistrationRequest
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The identifier.</value>
    [JsonProperty(PropertyName = "Identifier")]
    public string Identifier { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The name of the device.</value>
    [JsonProperty(PropertyName = "DeviceName")]
    public string DeviceName { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the phone number.
    /// </summary>
    /// <value>The phone number.</value>
    [JsonProperty(PropertyName = "PhoneNumber")]
    public string PhoneNumber { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the bluetooth address.
    /// </summary>
    /// <value>The bluetooth address.</value>
    [JsonProperty(PropertyName = "BluetoothAddress")]
    public string BluetoothAddress { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The application version.</value>
    [JsonProperty(PropertyName = "AppVersion")]
    public string AppVersion { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The external identifier.</value>
    [JsonProperty(PropertyName = "ExternalId")]
    public string ExternalId { get; set; } = string.Empty;
  }
}
