using Newtonsoft.Json;
using System.Collections.Generic;
namespace DalviDex.AssistedLiving.Server.Objects
{
  /// <summary>
  /// Group with its member id lists. Only the id and OrganizationId are mapped to the model; the
  /// lists come from deserialization alone.
  /// </summary>
  public class JSONGroup : JsonIdentifiableObject
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The organization identifier.</value>
    [JsonProperty(PropertyName = "OrganizationId")]
    public string OrganizationId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The resource identifiers.</value>
    [JsonProperty(PropertyName = "ResourceIds")]
    public List<string> ResourceIds { get; set; } = new List<string>();

    /// <summary>
    ///
    /// </summary>
    /// <value>The client identifiers.</value>
    [JsonProperty(PropertyName = "ClientIds")]
    public List<string> ClientIds { get; set; } = new List<string>();

    /// <summary>
    ///
    /// </summary>
    /// <value>The key lock identifiers.</value>
    [JsonProperty(PropertyName = "LockIds")]
    public List<string> LockIds { get; set; } = new List<string>();

    /// <summary>
    ///
    /// </summary>
    /// <value>The key location identifiers.</value>
    [JsonProperty(PropertyName = "LocationIds")]
    public List<string> LocationIds { get; set; } = new List<string>();

    /// <summary>
    ///
    /// </summary>
    /// <value>The key safe identifiers.</value>
    [JsonProperty(PropertyName = "KeySafeIds")]
    public List<string> KeySafeIds { get; set; } = new List<string>();

    /// <summary>
    ///
    /// </summary>
    /// <value>The medicine cabinet identifiers.</value>
    [JsonProperty(PropertyName = "MedicineCabinetIds")]
    public List<string> MedicineCabinetIds { get; set; } = new List<string>();

    /// <summary>
    /// Maps from model.
    /// </summary>
    /// <param name="modelObject">The model object.</param>
    /// <returns><c>true</c> if success, <c>false</c> otherwise.</returns>
    public override bool MapFromModel(object modelObject)
    {
      if(!base.MapFromModel(modelObject))
      {
        return false;
      }
      // The lists are left untouched here, so a group built from a model serializes them as empty
      // arrays.
      if(modelObject is DalviDex.AssistedLiving.Model.Group group)
      {
        this.OrganizationId = group.OrganizationId;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Maps to model.
    /// </summary>
    /// <param name="modelObject">The model object.</param>
    /// <returns><c>true</c> if success, <c>false</c> otherwise.</returns>
    public override bool MapToModel(object modelObject)
    {
      if(!base.MapToModel(modelObject))
      {
        return false;
      }
      if(modelObject is DalviDex.AssistedLiving.Model.Group group)
      {
        // The id lists are not written back to the model.
        group.OrganizationId = this.OrganizationId;
        return true;
      }
      return false;
    }
  }
}
