/*
 * Response body of ordered services under the key Services; JsonProperty lets the internal
 * property be serialized and deserialized.
 */
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Response
{
	internal class JSONOrderedServicesResponse
	{
		[JsonProperty("Services")]
		internal List<JSONOrderedService> Services { get; set; } = new List<JSONOrderedService>();
	}
}
