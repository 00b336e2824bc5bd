using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Objects
{
  /// <summary>
  /// A subject and body pair attached to a client; this object holds no identifier of its own.
  /// </summary>
  public class JSONClientComment : SharedCore.Server.Json.Objects.JsonBaseObject
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The subject.</value>
    [JsonProperty(PropertyName = "Subject")]
    internal string Subject { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The body.</value>
    [JsonProperty(PropertyName = "Body")]
    internal string Body { get; set; } = string.Empty;

    /// <summary>
    /// Not serialized: it has no JsonProperty attribute and is internal.
    /// </summary>
    internal string ClientId { get; set; } = string.Empty;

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
      // Only Subject and Body are copied; ClientId stays as it is on both sides.
      if(modelObject is DalviDex.AssistedLiving.Model.ClientComment comment)
      {
        this.Subject = comment.Subject;
        this.Body = comment.Body;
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
      if(modelObject is DalviDex.AssistedLiving.Model.ClientComment comment)
      {
        comment.Subject = this.Subject;
        comment.Body = this.Body;
        return true;
      }
      return false;
    }
  }
}
