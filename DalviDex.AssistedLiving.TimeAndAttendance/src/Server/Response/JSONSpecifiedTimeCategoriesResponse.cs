/*
 * Response body of specified time categories under the key SpecifiedTimeCategories; Newtonsoft
 * reaches the internal list through its JsonProperty attribute.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Response
{
	public class JSONSpecifiedTimeCategoriesResponse
	{
		[JsonProperty("SpecifiedTimeCategories")]
		internal List<JSONSpecifiedTimeCategory> SpecifiedTimeCategories { get; set; } = new List<JSONSpecifiedTimeCategory>(); 
	}
}
