/*
 * Carries an arrived-at-NFC-tag report as JSON, copying ids between an ArrivedNFCReport and these
 * string properties in either direction and converting Created to and from an ISO 8601 UTC
 * ArrivedAt string.
 */
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;
using Newtonsoft.Json;
using SharedCore.Helpers;
using SharedCore.Model.Mapper;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Request
{
	internal class JSONArrivedNFCReportRequest : IMappedModelObject
	{
		[JsonProperty("OrganizationId")]
		internal string OrganizationId { get; set; } = string.Empty;

		[JsonProperty("ResourceId")]
		internal string ResourceId { get; set; } = string.Empty;

		/// <summary>
		/// The JSON key is DeviceId, while the model side calls it MobilePhoneId.
		/// </summary>
		[JsonProperty("DeviceId")]
		internal string MobilePhoneId { get; set; } = string.Empty;

		[JsonProperty("ClientId")]
		internal string ClientId { get; set; } = string.Empty;

		[JsonProperty("ArrivedAt")]
		internal string ArrivedAt { get; set; } = string.Empty;

		public bool MapFromModel(object modelObject)
		{
			if (modelObject is ArrivedNFCReport report)
			{
				OrganizationId = report.OrganizationId;
				ResourceId = report.ResourceId;
				MobilePhoneId = report.MobilePhoneId;
				ClientId = report.ClientId;
				ArrivedAt = DateTimeHandler.GetISO8601UTCString(report.Created);
				return true;
			}
			return false;
		}

		public bool MapToModel(object modelObject)
		{
			if (modelObject is ArrivedNFCReport report)
			{
				report.OrganizationId = OrganizationId;
				report.ResourceId = ResourceId;
				report.MobilePhoneId = MobilePhoneId;
				report.ClientId = ClientId;
				// The parsed ArrivedAt string becomes the report's Created time.
				report.Created = DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(ArrivedAt);
				return true;
			}
			// Objects of any other type, or null, give false and are not changed.
			return false;
		}
	}
}
