using Newtonsoft.Json;
using System.Collections.Generic;
namespace DalviDex.AssistedLiving.Server.Response
{
  /// <summary>
  /// Organizations.
  /// </summary>
  public class OrganizationsResponse
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The organizations.</value>
    [JsonProperty(PropertyName = "Organizations")]
    internal List<Objects.JSONOrganization> Organizations { get; set; } = new List<Objects.JSONOrganization>();
  }
}
