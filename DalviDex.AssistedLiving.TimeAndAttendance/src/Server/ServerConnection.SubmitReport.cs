/*
 * Sends a tag-based arrival or departure report to the server. SubmitReport picks the branch by
 * the report's runtime type, maps the report into its request object with Mapper, and serializes
 * that to JSON. It passes the JSON with the tag id to the matching ServerApi call, then judges
 * success only by the returned HTTP status code.
 */
using DalviDex.AssistedLiving.Server;
using SharedCore.Model.Mapper;
using SharedCore.Server;
using SharedCore.Server.Interfaces;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Request;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Response;
using System;
using System.Threading.Tasks;
using SharedCore.Logging;
using DalviDex.AssistedLiving.Server.Request;
using DalviDex.AssistedLiving.Server.Response;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;
using System.Net;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server
{
	public partial class ServerConnection : AbstractAssistedLivingServerConnector<ITimeAndAttendanceApi>
	{

		public async Task<bool> SubmitReport(Report report)
		{
			// Every branch that does not throw assigns this, so the status check after the chain
			// always has a value.
			HttpStatusCode statusCode;
			if (report is ArrivedNFCReport arrivedNFCReport)
			{
				var nfcId = arrivedNFCReport.NFCId;
				var jsonArrivedNFCReportRequest = Mapper.MapFromModel<JSONArrivedNFCReportRequest>(arrivedNFCReport, null);
				// The NFC id goes into the call separately from the JSON body; in
				// TimeAndAttendanceApi it becomes part of the URL path.
				var response = await ServerApi.ReportNFCArrived(nfcId, JsonConvert.SerializeObject(jsonArrivedNFCReportRequest));
				statusCode = response.StatusCode;
			}
			else if (report is WentNFCReport wentNFCReport)
			{
				var nfcId = wentNFCReport.NFCId;
				var jsonWentNFCReportRequest = Mapper.MapFromModel<JSONWentNFCReportRequest>(wentNFCReport, null);
				var response = await ServerApi.ReportNFCWent(nfcId, JsonConvert.SerializeObject(jsonWentNFCReportRequest));
				statusCode = response.StatusCode;
			}
			else if (report is ArrivedBluetoothTagReport arrivedBluetoothTagReport)
			{
				var bluetoothTagId = arrivedBluetoothTagReport.BluetoothTagId;
				var jsonArrivedBluetoothTagReportRequest =
					Mapper.MapFromModel<JsonArrivedBluetoothTagReportRequest>(arrivedBluetoothTagReport, null);
				var response = await ServerApi.ReportBluetoothTagArrived(bluetoothTagId, JsonConvert.SerializeObject(jsonArrivedBluetoothTagReportRequest));
				statusCode = response.StatusCode;
			}
			else if (report is WentBluetoothTagReport wentBluetoothTagReport)
			{
				var bluetoothTagId = wentBluetoothTagReport.BluetoothTagId;
				var jsonWentBluetoothTagReportRequest =
					Mapper.MapFromModel<JsonWentBluetoothTagReportRequest>(wentBluetoothTagReport, null);
				var response = await ServerApi.ReportBluetoothTagWent(bluetoothTagId, JsonConvert.SerializeObject(jsonWentBluetoothTagReportRequest));
				statusCode = response.StatusCode;
			}
			else
			{
				// Unknown report types throw instead of returning false; a null report also lands
				// here and throws from GetType.
				throw new NotSupportedException($"{report.GetType()} rapporttypen hanteras inte");
			}

			// Only the status code is checked; the response body is not read.
			if (VerifyHTTPStatusCode(statusCode))
			{
				Logger.Debug(DEBUG_TAG, "SubmitReport was successfull");
				return true;
			}

			Logger.Debug(DEBUG_TAG, $"SubmitReport was unsuccessfull --------------");
			return false;
		}
	}
}
