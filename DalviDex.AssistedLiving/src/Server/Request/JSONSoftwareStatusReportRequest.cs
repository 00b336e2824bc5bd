/*
 * Carries the Major, Minor and Revision version parts as strings, not numbers, each under a JSON
 * key of the same name.
 */
using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Request
{
  /// <summary>
  /// Each part starts as an empty string, so a part missing from the JSON stays empty rather than
  /// null.
  /// </summary>
  internal class JSONSoftwareStatusReportRequest
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The major.</value>
    [JsonProperty(PropertyName = "Major")]
    internal string Major { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The minor.</value>
    [JsonProperty(PropertyName = "Minor")]
    internal string Minor { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The revision.</value>
    [JsonProperty(PropertyName = "Revision")]
    internal string Revision { get; set; } = string.Empty;
  }
}
