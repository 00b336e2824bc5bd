/*
 * Holds a list of validation failures that starts empty. With no JsonProperty attribute,
 * Newtonsoft serializes it under its own property name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace DalviDex.AssistedLiving.Server.Response
{
  public class JSONValidationFailuresResponse
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The validation failures.</value>
    public List<Objects.JSONValidationFailure> ValidationFailures { get; set; } = new List<Objects.JSONValidationFailure>();
  }
}
