/*
 * Response body of service categories under the key ServiceCategories; JsonProperty makes the
 * internal property visible to the serializer.
 */
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Response
{
	internal class JSONServiceCategoriesResponse
	{
		[JsonProperty("ServiceCategories")]
		internal List<JSONServiceCategory> ServiceCategories { get; set; } = new List<JSONServiceCategory>();
	}
}
