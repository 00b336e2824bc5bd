using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Request
{
  /// <summary>
  /// Logout event recorded while offline; it carries the resource and the UTC time of the logout.
  /// </summary>
  internal class JSONResourceLoggedOutOfflineReportRequest : SharedCore.Model.Mapper.IMappedModelObject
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
    /// <value>The logged out at.</value>
    [JsonProperty(PropertyName = "LoggedOutAt")]
    internal string LoggedOutAt { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <param name="modelObject">The model object.</param>
    /// <returns><c>true</c> if success, <c>false</c> otherwise.</returns>
    public virtual bool MapFromModel(object modelObject)
    {
      if(modelObject is DalviDex.AssistedLiving.Model.Reports.ResourceLoggedOutOfflineReport report)
      {
        this.ResourceId = report.ResourceId;
        // Written as ISO 8601 UTC, in the same form as the login report.
        this.LoggedOutAt = SharedCore.Helpers.DateTimeHandler.GetISO8601UTCString(report.LoggedOutAt);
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
      if(modelObject is DalviDex.AssistedLiving.Model.Reports.ResourceLoggedOutOfflineReport report)
      {
        report.ResourceId = this.ResourceId;
        // Parsed back from the same ISO 8601 UTC form.
        report.LoggedOutAt = SharedCore.Helpers.DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(this.LoggedOutAt);
        return true;
      }
      return false;
    }
  }
}
