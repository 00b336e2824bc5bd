/*
 * Response body with the NFC tag list under the key NFCTags; a missing key leaves the list empty.
 */
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Response
{
	public class JSONNFCTagsResponse
	{
		[JsonProperty("NFCTags")]
		public List<JSONNFCTag> NFCTags { get; set; } = new List<JSONNFCTag>();
	}
}
