/*
 * Holds one integer OrganizationId, serialized under the JSON key OrganizationId.
 */
using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Objects
{
  public class JSONClientAssociation
  {
    [JsonProperty(PropertyName = "OrganizationId")]
    public int OrganizationId { get; set; }
  }
}
