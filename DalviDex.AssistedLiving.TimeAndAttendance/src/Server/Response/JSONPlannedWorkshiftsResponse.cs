/*
 * Response body listing planned workshifts under the key PlannedWorkShifts, starting as an empty
 * list so a missing key gives no entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Response
{
	public class JSONPlannedWorkshiftsResponse
	{
		[JsonProperty("PlannedWorkShifts")]
		public List<JsonPlannedWorkshift> PlannedWorkShifts { get; set; } = new List<JsonPlannedWorkshift>();
	}
}
