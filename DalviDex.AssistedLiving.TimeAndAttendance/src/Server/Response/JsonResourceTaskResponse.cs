/*
 * Response body whose Tasks JSON array fills ResourceTasks, an internal list that starts empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Response
{
	internal class JsonResourceTaskResponse
	{
		[JsonProperty("Tasks")]
		internal List<JsonResourceTask> ResourceTasks { get; set; } = new List<JsonResourceTask>();
	}
}
