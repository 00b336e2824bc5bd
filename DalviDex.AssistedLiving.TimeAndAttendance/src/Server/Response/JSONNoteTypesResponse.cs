/*
 * Response body of note types; with no JsonProperty, the JSON key matches NoteTypes.
 */
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;
using System.Collections.Generic;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Response
{
	internal class JSONNoteTypesResponse
	{
		public List<JSONNoteType> NoteTypes { get; set; } = new List<JSONNoteType>();
	}
}
