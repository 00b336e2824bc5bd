/*
 * Maps a WentBluetoothTagReport to and from the JSON body of its report, with the same fields and
 * layout as the NFC version. It implements IMappedModelObject itself, so no base mapping runs, and
 * each direction returns false when the object is any other type.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;

using SharedCore.Model.Mapper;
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Request
{
	internal class JsonWentBluetoothTagReportRequest : IMappedModelObject
	{
		/// <summary>
		/// Internal properties are only written and read by Newtonsoft because each carries a
		/// JsonProperty attribute.
		/// </summary>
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

		[JsonProperty("WentAt")]
		internal string WentAt { get; set; } = string.Empty;

		public bool MapFromModel(object modelObject)
		{
			if (modelObject is WentBluetoothTagReport report)
			{
				OrganizationId = report.OrganizationId ;
				ResourceId = report.ResourceId ;
				MobilePhoneId = report.MobilePhoneId;
				ClientId = report.ClientId;
				// The report's creation time is sent as the leaving time.
				WentAt = DateTimeHandler.GetISO8601UTCString(report.Created);
				return true;
			}
			return false;
		}

		public bool MapToModel(object modelObject)
		{
			if (modelObject is WentBluetoothTagReport report)
			{
				// Every field is overwritten from the JSON, and WentAt is parsed back into
				// Created.
				report.OrganizationId = OrganizationId;
				report.ResourceId = ResourceId;
				report.MobilePhoneId = MobilePhoneId;
				report.ClientId = ClientId;
				report.Created = DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(WentAt);
				return true;
			}
			return false;
		}
	}
}
