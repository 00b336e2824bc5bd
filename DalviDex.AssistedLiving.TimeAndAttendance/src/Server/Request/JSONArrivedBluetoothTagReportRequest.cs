using Newtonsoft.Json;
using SharedCore.Helpers;

using SharedCore.Model.Mapper;
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Request
{
	internal class JsonArrivedBluetoothTagReportRequest : IMappedModelObject
	{
		[JsonProperty("OrganizationId")]
		internal string OrganizationId { get; set; } = string.Empty;

		[JsonProperty("ResourceId")]
		internal string ResourceId { get; set; } = string.Empty;

		/// <summary>
		/// The model's MobilePhoneId goes out on the wire under the key "DeviceId".
		/// </summary>
		[JsonProperty("DeviceId")]
		internal string MobilePhoneId { get; set; } = string.Empty;

		[JsonProperty("ClientId")]
		internal string ClientId { get; set; } = string.Empty;

		[JsonProperty("ArrivedAt")]
		internal string ArrivedAt { get; set; } = string.Empty;

		/// <summary>
		/// Returns false without changing anything when given a different model type, so callers
		/// should check the result.
		/// </summary>
		public bool MapFromModel(object modelObject)
		{
			if (modelObject is ArrivedBluetoothTagReport jreq)
			{
				OrganizationId = jreq.OrganizationId ;
				ResourceId = jreq.ResourceId ;
				MobilePhoneId = jreq.MobilePhoneId;
				ClientId = jreq.ClientId;
				// The report's Created time is sent as an ISO 8601 UTC string under "ArrivedAt";
				// MapToModel turns it back into a UTC DateTime.
				ArrivedAt = DateTimeHandler.GetISO8601UTCString(jreq.Created);
				return true;
			}
			return false;
		}

		public bool MapToModel(object modelObject)
		{
			if (modelObject is ArrivedBluetoothTagReport jreq)
			{
				jreq.OrganizationId = OrganizationId;
				jreq.ResourceId = ResourceId;
				jreq.MobilePhoneId = MobilePhoneId;
				jreq.ClientId = ClientId;
				jreq.Created = DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(ArrivedAt);
				return true;
			}
			return false;
		}
	}
}
