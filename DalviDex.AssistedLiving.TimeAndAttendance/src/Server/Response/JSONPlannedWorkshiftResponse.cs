/*
 * Response body with one planned workshift; it has no default, so it stays null if the key is
 * absent.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;


namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Response
{
	public class JSONPlannedWorkshiftResponse
	{
		[JsonProperty("PlannedWorkShift")]
		internal JsonPlannedWorkshift PlannedWorkShift { get; set; }
	}
}
