using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Objects
{
  /// <summary>
  /// Base for objects with a string id; the server key "Id" maps to the model's ObjectId.
  /// </summary>
  public class JsonIdentifiableObject : SharedCore.Server.Json.Objects.JsonBaseObject
  {
    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    [JsonProperty(PropertyName = "Id")]
    public string Id { get; set; } = string.Empty;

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
      // The model must derive from IdentifiableObject; otherwise the result is false and Id stays
      // unchanged.
      if(modelObject is SharedCore.Model.IdentifiableObject identifiable)
      {
        this.Id = identifiable.ObjectId;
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
      if(modelObject is SharedCore.Model.IdentifiableObject identifiable)
      {
        // Subclasses rely on this running before their own fields are copied.
        identifiable.ObjectId = this.Id;
        return true;
      }
      return false;
    }
  }
}
