/*
 * Wraps a list of JsonLog entries under the key Logs; the list starts empty, not null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace DalviDex.AssistedLiving.Server.Request
{
  internal class JsonClientInformaionViewedReport
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The logs.</value>
    [JsonProperty(PropertyName = "Logs")]
    public List<Objects.JsonLog> Logs { get; set; } = new List<Objects.JsonLog>();
  }
}
