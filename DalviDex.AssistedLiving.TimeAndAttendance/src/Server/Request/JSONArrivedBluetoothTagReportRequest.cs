/*
 * Carries an arrived-at-Bluetooth-tag report as JSON. MapFromModel copies an
 * ArrivedBluetoothTagReport's ids into these string properties and turns its Created time into an
 * ISO 8601 UTC string, and MapToModel does the reverse.
 */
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
		/// Serialized under the key DeviceId, so the JSON name differs from the property name.
		/// </summary>
		[JsonProperty("DeviceId")]
		internal string MobilePhoneId { get; set; } = string.Empty;

		[JsonProperty("ClientId")]
		internal string ClientId { get; set; } = string.Empty;

		[JsonProperty("ArrivedAt")]
		internal string ArrivedAt { get; set; } = string.Empty;

		public bool MapFromModel(object modelObject)
		{
			if (modelObject is ArrivedBluetoothTagReport report)
			{
				OrganizationId = report.OrganizationId ;
				ResourceId = report.ResourceId ;
				MobilePhoneId = report.MobilePhoneId;
				ClientId = report.ClientId;
				// The report's Created time is sent as the arrival time.
				ArrivedAt = DateTimeHandler.GetISO8601UTCString(report.Created);
				return true;
			}
			// Any other object, including null, is left untouched and reported as not mapped.
			return false;
		}

		public bool MapToModel(object modelObject)
		{
			if (modelObject is ArrivedBluetoothTagReport report)
			{
				report.OrganizationId = OrganizationId;
				report.ResourceId = ResourceId;
				report.MobilePhoneId = MobilePhoneId;
				report.ClientId = ClientId;
				report.Created = DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(ArrivedAt);
				return true;
			}
			return false;
		}
	}
}
