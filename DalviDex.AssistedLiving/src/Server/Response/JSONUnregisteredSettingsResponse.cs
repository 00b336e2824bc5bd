/*
 * Wraps one JSONUnregisteredSettings under the key Settings; it has no initializer, so it is null
 * until assigned.
 */
using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Response
{
  internal class JSONUnregisteredSettingsResponse
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The settings.</value>
    [JsonProperty(PropertyName = "Settings")]
    public Objects.JSONUnregisteredSettings Settings { get; set; }
  }
}
