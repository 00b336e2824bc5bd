using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Objects
{
  /// <summary>
  /// One client-information-viewed log entry. It implements the mapper interface directly, so no
  /// base mapping runs.
  /// </summary>
  internal class JsonLog : SharedCore.Model.Mapper.IMappedModelObject
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The device identifier.</value>
    [JsonProperty(PropertyName = "DeviceId")]
    public string DeviceId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The organization identifier.</value>
    [JsonProperty(PropertyName = "OrganizationId")]
    public string OrganizationId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The resource identifier.</value>
    [JsonProperty(PropertyName = "ResourceId")]
    public string ResourceId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The client identifier.</value>
    [JsonProperty(PropertyName = "ClientId")]
    public string ClientId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The accessed at.</value>
    [JsonProperty(PropertyName = "AccessedAt")]
    public string AccessedAt { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The page path.</value>
    [JsonProperty(PropertyName = "Path")]
    public string PagePath { get; set; } = string.Empty;

    /// <summary>
    /// Maps from model.
    /// </summary>
    /// <param name="modelObject">The model object.</param>
    /// <returns><c>true</c> if successfully mapped object to model, <c>false</c> otherwise.</returns>
    public bool MapFromModel(object modelObject)
    {
      // Only a ClientInformaionViewedReport model is mapped; other types leave every field
      // unchanged.
      if(modelObject is DalviDex.AssistedLiving.Model.Reports.ClientInformaionViewedReport model)
      {
        this.DeviceId = model.DeviceId;
        this.OrganizationId = model.OrganizationId;
        this.ResourceId = model.ResourceId;
        this.ClientId = model.ClientId;
        // The report's Created time is sent as AccessedAt in ISO 8601 UTC form.
        this.AccessedAt = SharedCore.Helpers.DateTimeHandler.GetISO8601UTCString(model.Created);
        // Serialized under the key "Path", not "PagePath".
        this.PagePath = model.PagePath;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Maps to model.
    /// </summary>
    /// <param name="modelObject">The model object.</param>
    /// <returns><c>true</c> if successfully mapped object to model, <c>false</c> otherwise.</returns>
    public bool MapToModel(object modelObject)
    {
      if(modelObject is DalviDex.AssistedLiving.Model.Reports.ClientInformaionViewedReport model)
      {
        model.DeviceId = this.DeviceId;
        model.OrganizationId = this.OrganizationId;
        model.ResourceId = this.ResourceId;
        model.ClientId = this.ClientId;
        // AccessedAt is parsed back into Created, so the two names refer to the same moment.
        model.Created = SharedCore.Helpers.DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(this.AccessedAt);
        model.PagePath = this.PagePath;
        return true;
      }
      return false;
    }
  }
}
