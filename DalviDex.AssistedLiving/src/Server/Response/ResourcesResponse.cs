using Newtonsoft.Json;
using System.Collections.Generic;
namespace DalviDex.AssistedLiving.Server.Response
{
  /// <summary>
  /// Resources.
  /// </summary>
  public class ResourcesResponse
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The resources.</value>
    [JsonProperty(PropertyName = "Resources")]
    public List<Objects.JSONResource> Resources { get; set; } = new List<Objects.JSONResource>();
  }
}
