using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Objects
{
  /// <summary>
  /// Organization with a name; the id comes from JsonIdentifiableObject.
  /// </summary>
  internal class JSONOrganization : JsonIdentifiableObject
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The name.</value>
    [JsonProperty(PropertyName = "Name")]
    internal string Name { get; set; } = string.Empty;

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
      // Only an Organization model is mapped; the base has already set the id.
      if(modelObject is DalviDex.AssistedLiving.Model.Organization organization)
      {
        this.Name = organization.Name;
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
      if(modelObject is DalviDex.AssistedLiving.Model.Organization organization)
      {
        organization.Name = this.Name;
        return true;
      }
      return false;
    }
  }
}
