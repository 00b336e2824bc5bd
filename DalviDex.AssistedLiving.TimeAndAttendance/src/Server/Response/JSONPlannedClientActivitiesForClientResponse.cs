/*
 * Response body whose PlannedClientActivities JSON array is read into ClientActivities; the list
 * stays empty when the key is missing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Response
{
	public class JSONPlannedClientActivitiesForClientResponse
	{
		[JsonProperty("PlannedClientActivities")]
		public List<JsonPlannedClientActivities> ClientActivities { get; set; } = new List<JsonPlannedClientActivities>();
	}
}
