using Newtonsoft.Json;
using System;
namespace DalviDex.AssistedLiving.Server.Request
{
  /// <summary>
  /// Reports the app version of a device. The map methods are virtual, so subclasses can extend
  /// them.
  /// </summary>
  internal class JSONMobilePhonesVersionRequest : SharedCore.Model.Mapper.IMappedModelObject
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The device identifier.</value>
    [JsonProperty(PropertyName = "DeviceId")]
    internal string DeviceId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The version.</value>
    [JsonProperty(PropertyName = "Version")]
    internal string Version { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The updated at.</value>
    [JsonProperty(PropertyName = "UpdatedAt")]
    internal string UpdatedAt { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <param name="modelObject">The model object.</param>
    /// <returns><c>true</c> if success, <c>false</c> otherwise.</returns>
    public virtual bool MapFromModel(object modelObject)
    {
      // Only an AppVersionReport is mapped; other types return false and change nothing.
      if(modelObject is DalviDex.AssistedLiving.Model.Reports.AppVersionReport report)
      {
        this.DeviceId = report.DeviceId;
        this.Version = report.Version;
        // The report's Created time goes out as UpdatedAt in ISO 8601 UTC.
        this.UpdatedAt = SharedCore.Helpers.DateTimeHandler.GetISO8601UTCString(report.Created);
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
      if(modelObject is DalviDex.AssistedLiving.Model.Reports.AppVersionReport report)
      {
        report.DeviceId = this.DeviceId;
        report.Version = this.Version;
        // UpdatedAt is read back into Created, reversing the outgoing mapping.
        report.Created = SharedCore.Helpers.DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(this.UpdatedAt);
        return true;
      }
      return false;
    }
  }
}
