/*
 * Wraps one JSONSettings object under the key Settings; it has no initializer, so it stays null
 * until set.
 */
using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Response
{
  internal class JSONSettingsResponse
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The settings.</value>
    [JsonProperty(PropertyName = "Settings")]
    internal Objects.JSONSettings Settings { get; set; }
  }
}
