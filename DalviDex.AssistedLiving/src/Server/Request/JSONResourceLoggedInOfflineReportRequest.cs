using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Request
{
  /// <summary>
  /// Login event recorded while offline; it carries the resource and the UTC time of the login.
  /// </summary>
  internal class JSONResourceLoggedInOfflineReportRequest : SharedCore.Model.Mapper.IMappedModelObject
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The resource identifier.</value>
    [JsonProperty(PropertyName = "ResourceId")]
    internal string ResourceId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The logged in at.</value>
    [JsonProperty(PropertyName = "LoggedInAt")]
    internal string LoggedInAt { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <param name="modelObject">The model object.</param>
    /// <returns><c>true</c> if success, <c>false</c> otherwise.</returns>
    public virtual bool MapFromModel(object modelObject)
    {
      if(modelObject is DalviDex.AssistedLiving.Model.Reports.ResourceLoggedInOfflineReport report)
      {
        this.ResourceId = report.ResourceId;
        // Written as ISO 8601 UTC so the time is fixed regardless of the device's zone.
        this.LoggedInAt = SharedCore.Helpers.DateTimeHandler.GetISO8601UTCString(report.LoggedInAt);
        return true;
      }
      return false;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="modelObject">The model object.</param>
    /// <returns><c>true</c> if success, <c>false</c> otherwise.</returns>
    public virtual bool MapToModel(object modelObject)
    {
      if(modelObject is DalviDex.AssistedLiving.Model.Reports.ResourceLoggedInOfflineReport report)
      {
        report.ResourceId = this.ResourceId;
        // Parsed back from the same ISO 8601 UTC form.
        report.LoggedInAt = SharedCore.Helpers.DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(this.LoggedInAt);
        return true;
      }
      return false;
    }
  }
}
