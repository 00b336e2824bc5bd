using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Objects
{
  /// <summary>
  /// One reader of a message, identified by resource id.
  /// </summary>
  public class JsonClientMessageReadBy : SharedCore.Server.Json.Objects.JsonBaseObject
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The resource identifier.</value>
    [JsonProperty(PropertyName = "ResourceId")]
    public string ResourceId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <param name="modelObject">The model object.</param>
    /// <returns><c>true</c> if success, <c>false</c> otherwise.</returns>
    public override bool MapFromModel(object modelObject)
    {
      if(!base.MapFromModel(modelObject))
      {
        return false;
      }
      // Only a ClientMessageReadBy model is mapped; any other type returns false after the base
      // mapping.
      if(modelObject is DalviDex.AssistedLiving.Model.ClientMessageReadBy readBy)
      {
        this.ResourceId = readBy.ResourceId;
        return true;
      }
      return false;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="modelObject">The model object.</param>
    /// <returns><c>true</c> if success, <c>false</c> otherwise.</returns>
    public override bool MapToModel(object modelObject)
    {
      if(!base.MapToModel(modelObject))
      {
        return false;
      }
      if(modelObject is DalviDex.AssistedLiving.Model.ClientMessageReadBy readBy)
      {
        readBy.ResourceId = this.ResourceId;
        return true;
      }
      return false;
    }
  }
}
