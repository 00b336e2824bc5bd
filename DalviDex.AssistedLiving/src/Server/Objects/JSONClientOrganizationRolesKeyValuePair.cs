using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Objects
{
  /// <summary>
  /// One organization and role pair, both given as string ids.
  /// </summary>
  public class JSONClientOrganizationRolesKeyValuePair
  {
    /// <summary>
    /// Gets or sets the organization identifier.
    /// </summary>
    /// <value>The organization identifier.</value>
    [JsonProperty(PropertyName = "OrganizationId")]
    public string OrganizationId { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the role type identifier.
    /// </summary>
    /// <value>The role type identifier.</value>
    [JsonProperty(PropertyName = "RoleTypeId")]
    public string RoleTypeId { get; set; } = string.Empty;
  }
}
