/*
 * Carries one BluetoothAddress string; its JsonProperty attribute lets Newtonsoft serialize this
 * internal property.
 */
using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Objects
{
  internal class JSONMobilePhone
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The bluetooth address.</value>
    [JsonProperty(PropertyName = "BluetoothAddress")]
    internal string BluetoothAddress { get; set; } = string.Empty;
  }
}
