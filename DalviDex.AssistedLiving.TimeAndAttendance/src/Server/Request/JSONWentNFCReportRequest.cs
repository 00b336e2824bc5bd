using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;
using Newtonsoft.Json;
using SharedCore.Helpers;
using SharedCore.Model.Mapper;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Request
{
	internal class JSONWentNFCReportRequest : IMappedModelObject
	{
		[JsonProperty("OrganizationId")]
		internal string OrganizationId { get; set; } = string.Empty;

		[JsonProperty("ResourceId")]
		internal string ResourceId { get; set; } = string.Empty;

		/// <summary>
		/// The model's MobilePhoneId is serialized under the key "DeviceId".
		/// </summary>
		[JsonProperty("DeviceId")]
		internal string MobilePhoneId { get; set; } = string.Empty;

		[JsonProperty("ClientId")]
		internal string ClientId { get; set; } = string.Empty;

		[JsonProperty("WentAt")]
		internal string WentAt { get; set; } = string.Empty;

		public bool MapFromModel(object modelObject)
		{
			if (modelObject is WentNFCReport jreq)
			{
				OrganizationId = jreq.OrganizationId;
				ResourceId = jreq.ResourceId;
				MobilePhoneId = jreq.MobilePhoneId;
				ClientId = jreq.ClientId;
				// The report's creation time is sent as the leaving time.
				WentAt = DateTimeHandler.GetISO8601UTCString(jreq.Created);
				return true;
			}
			return false;
		}

		public bool MapToModel(object modelObject)
		{
			if (modelObject is WentNFCReport jreq)
			{
				jreq.OrganizationId = OrganizationId;
				jreq.ResourceId = ResourceId;
				jreq.MobilePhoneId = MobilePhoneId;
				jreq.ClientId = ClientId;
				jreq.Created = DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(WentAt);
				return true;
			}
			return false;
		}
	}
}
