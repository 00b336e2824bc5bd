/*
 * JSON body naming the workshift to delete by its WorkshiftId.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Request
{
	class JSONDeleteWorkshiftRequest
	{
		[JsonProperty("WorkshiftId")]
		public string WorkshiftId { get; set; } = string.Empty;
	}
}
