/*
 * Response body whose TaskCategories JSON array fills ResourceTaskCategories, so the key is not
 * the property name; the list is empty when the key is missing.
 */
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Response
{
	internal class JsonResourceTaskCategoryResponse
	{
		[JsonProperty("TaskCategories")]
		internal List<JsonResourceTaskCategory> ResourceTaskCategories { get; set; } = new List<JsonResourceTaskCategory>();
	}
}
