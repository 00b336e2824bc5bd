/*
 * Response body of services under the JSON key Services, read into an internal list that starts
 * empty.
 */
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Response
{
	internal class JSONServicesResponse
	{
		[JsonProperty("Services")]
		internal List<JSONService> Services { get; set; } = new List<JSONService>();

	}
}
