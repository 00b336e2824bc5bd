/*
 * Copies a client message between the ClientMessage model and its JSON form in both directions.
 * Each mapping first runs the base mapping and stops with false if that fails. It then copies the
 * fields only when the model really is a ClientMessage. The message time travels as an ISO 8601
 * UTC string and is converted with DateTimeHandler on each side. ReadBy is neither filled nor read
 * by these two methods, so callers handle it on their own.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace DalviDex.AssistedLiving.Server.Objects
{
  public class JsonClientMessage : SharedCore.Server.Json.Objects.JsonBaseObject
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The internal identifier.</value>
    [JsonProperty(PropertyName = "InternalId")]
    public string InternalId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The client identifier.</value>
    [JsonProperty(PropertyName = "ClientId")]
    public string ClientId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The resource identifier.</value>
    [JsonProperty(PropertyName = "ResourceId")]
    public string ResourceId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The text.</value>
    [JsonProperty(PropertyName = "Text")]
    public string Text { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The written at.</value>
    [JsonProperty(PropertyName = "WrittenAt")]
    public string WrittenAt { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The read by.</value>
    [JsonProperty(PropertyName = "ReadBy")]
    public List<JsonClientMessageReadBy> ReadBy { get; set; } = new List<JsonClientMessageReadBy>();

    /// <summary>
    ///
    /// </summary>
    /// <param name="modelObject">The model object.</param>
    /// <returns><c>true</c> if success, <c>false</c> otherwise.</returns>
    public override bool MapFromModel(object modelObject)
    {
      // The base mapping must succeed first; if it returns false, no message field is copied.
      if(!base.MapFromModel(modelObject))
      {
        return false;
      }
      // A model of any other type gives false, and none of the fields below are touched.
      if(modelObject is DalviDex.AssistedLiving.Model.ClientMessage clientMessage)
      {
        // This class does not derive from JsonIdentifiableObject, so the model's ObjectId is
        // carried here as InternalId instead of Id.
        this.InternalId = clientMessage.ObjectId;
        this.ClientId = clientMessage.ClientId;
        this.ResourceId = clientMessage.WrittenByResourceId;
        this.Text = clientMessage.Message;
        // The model's DateTime is turned into an ISO 8601 UTC string, so the JSON holds text, not
        // a date value.
        this.WrittenAt = SharedCore.Helpers.DateTimeHandler.GetISO8601UTCString(clientMessage.WrittenAt);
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
      // This has the same order as MapFromModel: the base mapping runs first, and a failure stops
      // the copy.
      if(!base.MapToModel(modelObject))
      {
        return false;
      }
      if(modelObject is DalviDex.AssistedLiving.Model.ClientMessage clientMessage)
      {
        // Writing InternalId into ObjectId gives the model back the identifier that MapFromModel
        // read from it.
        clientMessage.ObjectId = this.InternalId;
        clientMessage.ClientId = this.ClientId;
        clientMessage.WrittenByResourceId = this.ResourceId;
        clientMessage.Message = this.Text;
        // The ISO 8601 string is parsed back to a UTC DateTime. How an empty or badly formed
        // WrittenAt is handled depends on DateTimeHandler.
        clientMessage.WrittenAt = SharedCore.Helpers.DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(this.WrittenAt);
        return true;
      }
      return false;
    }
  }
}
