/*
 * Wraps the time-and-attendance server API in methods that fetch note types, planned workshifts,
 * planned client activities and ordered services, and that report workshift and client activity
 * starts. Each read awaits an API call, checks the status with VerifyHTTPStatusCode, and only then
 * reads and deserializes the JSON body. Each start method serializes a request object, puts it to
 * the server, and maps the HTTP status onto local model state through ModelManager. The device id
 * for workshift starts comes from the settings manager held by the base class.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server;
using SharedCore.Settings;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Server.Response;
using DalviDex.AssistedLiving.TimeAndAttendance.Authorization;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Request;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Response;


namespace DalviDex.AssistedLiving.TimeAndAttendance.Server {

	public partial class ServerConnection : AbstractAssistedLivingServerConnector<ITimeAndAttendanceApi> {
		private readonly string DEBUG_TAG = "ServerConnection";

		/// <summary>
		/// The API implementation is resolved through the Xamarin.Forms DependencyService and
		/// handed to the base class, alongside the authorization and settings, so it is fixed for
		/// the lifetime of this connection.
		/// </summary>
		internal ServerConnection(ITimeAndAttendanceAuthorization timeAndAttendanceAuthorization, ISettingsManager settings) : base(timeAndAttendanceAuthorization, settings, DependencyService.Get<ITimeAndAttendanceApi>()) {
		}

		#region Requests

		/// <summary>
		/// Returns null when the status check fails, so callers must handle a null result.
		/// </summary>
		internal async Task<JSONNoteTypesResponse> GetActivityNoteTypes() {
			JSONNoteTypesResponse response = null;
			var w = await ServerApi.GetNoteTypes();
			if (VerifyHTTPStatusCode(w.StatusCode)) {
				var responseJSON = await w.Content.ReadAsStringAsync();
				response = JsonConvert.DeserializeObject<JSONNoteTypesResponse>(responseJSON);
			}
			return response;
		}

		/// <summary>
		/// Unlike the note-type read, this starts from a new empty response, so a failed status
		/// returns an empty object rather than null. The single organization id is wrapped in a
		/// one-item list for the API.
		/// </summary>
		internal async Task<JSONPlannedWorkshiftsResponse> GetPlannedWorkshifts(string resourceId, string organizationId) {
			JSONPlannedWorkshiftsResponse response = new JSONPlannedWorkshiftsResponse();
			var w = await ServerApi.GetPlannedWorkshifts(resourceId, new List<string> { organizationId });
			if (VerifyHTTPStatusCode(w.StatusCode)) {
				var responseJSON = await w.Content.ReadAsStringAsync();
				response = JsonHelper.DeserializeObject<JSONPlannedWorkshiftsResponse>(responseJSON);
			}
			return response;
		}
		/// <summary>
		/// The null-conditional on the result yields null both when the status fails and when the
		/// body has no planned workshift.
		/// </summary>
		internal async Task<JsonPlannedWorkshift> GetPlannedWorkshift(string plannedWorkshiftId) {
			JSONPlannedWorkshiftResponse response = null;
			var w = await ServerApi.GetPlannedWorkshift(plannedWorkshiftId);
			if (VerifyHTTPStatusCode(w.StatusCode)) {
				var responseJSON = await w.Content.ReadAsStringAsync();
				response = JsonConvert.DeserializeObject<JSONPlannedWorkshiftResponse>(responseJSON);
			}
			return response?.PlannedWorkShift;
		}


		/// <summary>
		/// On a failed status this returns the ClientActivities of a freshly constructed response,
		/// whatever its default value is.
		/// </summary>
		internal async Task<List<JsonPlannedClientActivities>> GetPlannedClientActivitiesForClient(string clientId, List<string> organizations) {
			var response = new JSONPlannedClientActivitiesForClientResponse();
			var w = await ServerApi.GetPlannedClientActivitiesForClient(clientId, organizations);
			if (VerifyHTTPStatusCode(w.StatusCode)) {
				var responseJSON = await w.Content.ReadAsStringAsync();
				response = JsonHelper.DeserializeObject<JSONPlannedClientActivitiesForClientResponse>(responseJSON);
			}
			return response.ClientActivities;
		}

		/// <summary>
		/// Same pattern as the client-activity read: a failing status returns the Services list of
		/// a new empty response.
		/// </summary>
		internal async Task<List<JSONOrderedService>> GetClientsOngoingOrderedServices(string clientId, string organizationId) {
			var response = new JSONOrderedServicesResponse();
			var w = await ServerApi.GetClientsOngoingOrderedServices(clientId, new List<string> { organizationId });
			if (VerifyHTTPStatusCode(w.StatusCode)) {
				var responseJSON = await w.Content.ReadAsStringAsync();
				response = JsonHelper.DeserializeObject<JSONOrderedServicesResponse>(responseJSON);
			}
			return response.Services;
		}

		#endregion Requests
		/// <summary>
		/// Maps the put result onto the workshift. A 400 stores ValidationFailure with the server's
		/// messages, and a 409 stores Conflict. Other verified statuses confirm the start. Any
		/// remaining status leaves the workshift untouched. The returned value is read after any
		/// update.
		/// </summary>
		internal async Task<WorkshiftState> StartWorkshift(PerformedWorkshift workshift, ModelManager modelManager) {
			var requestObject = new JSONStartWorkshiftRequest {
				DeviceId = settingsManager.GetCoreSetting<string>(SharedSettingTypes.DeviceId),
				OrganizationId = workshift.OrganizationId,
				PlannedWorkShiftId = workshift.PlannedId,
				ResourceId = workshift.ResourceId
			};
			// The start time is sent as an ISO 8601 UTC string.
			requestObject.StartTime = DateTimeHandler.GetISO8601UTCString(workshift.StartTime);
			var requestObjectString = JsonConvert.SerializeObject(requestObject);
			var w = await ServerApi.PutStartWorkshift(workshift.ObjectId, requestObjectString);
			if (w.StatusCode == HttpStatusCode.BadRequest) {
				var errorResponseString = await w.Content.ReadAsStringAsync();
				var errorResponse = JsonHelper.DeserializeObject<JSONValidationFailuresResponse>(errorResponseString);
				var failureMessage = string.Empty;
				// Messages are deduplicated by substring check on the text built so far. For
				// example, two failures both saying "Overlap" produce a single "Overlap" line. Any
				// message that already appears inside earlier text is skipped too.
				foreach (var f in errorResponse.ValidationFailures) {
					if (!failureMessage.Contains(f.Message)) {
						failureMessage += f.Message + Environment.NewLine;
					}
				}
				Logger.Debug(DEBUG_TAG, string.Format("Server denied workshift start due to: {0}", failureMessage), "StartWorkshift");
				await workshift.UpdateWithServerStart(modelManager, WorkshiftState.ValidationFailure, failureMessage);
			} else if (w.StatusCode == HttpStatusCode.Conflict) {
				Logger.Warn(DEBUG_TAG, "Workshift start is conflicting with server, start unsuccessfull");
				await workshift.UpdateWithServerStart(modelManager, WorkshiftState.Conflict);
			} else if (VerifyHTTPStatusCode(w.StatusCode)) {
				Logger.Debug(DEBUG_TAG, "Workshift was started successfull");
				// Only an Ongoing workshift is promoted to OngoingReported. Other states are
				// passed back unchanged, so UpdateWithServerStart still runs for them.
				if (workshift.State == WorkshiftState.Ongoing) {
					await workshift.UpdateWithServerStart(modelManager, WorkshiftState.OngoingReported);
				} else {
					await workshift.UpdateWithServerStart(modelManager, workshift.State);
				}
			} else {
				Logger.Warn(DEBUG_TAG, "Workshift was started unsuccessfull");
			}
			return workshift.State;
		}

		/// <summary>
		/// Reports a client activity start under its workshift and returns the activity's state
		/// after handling the response.
		/// </summary>
		internal async Task<ActivityState> StartClientActivity(PerformedClientActivity clientActivity, ModelManager modelManager) {
			var requestObject = new JSONStartClientActivityRequest() {
				ClientId = clientActivity.ClientId,
				OrganizationId = clientActivity.OrganizationId,
				PlannedActivityId = clientActivity.PlannedId
			};
			// The receipt type decides which single identifier field carries the receipt device
			// id. Any other type sends no receipt identifier.
			if (clientActivity.StartActivityReceiptType == DigitalKey.Model.RenritoObjectType.Lock) {
				requestObject.LockId = clientActivity.StartActivityReceiptDeviceId;
			} else if (clientActivity.StartActivityReceiptType == DigitalKey.Model.RenritoObjectType.NFCTag) {
				requestObject.NFCTag = clientActivity.StartActivityReceiptDeviceId;
			} else if (clientActivity.StartActivityReceiptType == DigitalKey.Model.RenritoObjectType.QRCode) {
				requestObject.QRCode = clientActivity.StartActivityReceiptDeviceId;
			} else if (clientActivity.StartActivityReceiptType == DigitalKey.Model.RenritoObjectType.BluetoothTag) {
				requestObject.BluetoothTag = clientActivity.StartActivityReceiptDeviceId;
			}
			// StartTime and StartedAt are always sent with the same value. A missing start time
			// sends DateTime.MinValue converted to UTC.
			if (clientActivity.StartTime != null) {
				requestObject.StartTime = DateTimeHandler.GetISO8601UTCString(clientActivity.StartTime.Value);
				requestObject.StartedAt = DateTimeHandler.GetISO8601UTCString(clientActivity.StartTime.Value);
			} else {
				requestObject.StartTime = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
				requestObject.StartedAt = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
			}
			var requestObjectString = JsonConvert.SerializeObject(requestObject);
			var w = await ServerApi.PutStartClientActivity(clientActivity.WorkshiftId, clientActivity.ObjectId, requestObjectString);
			// On 404 the activity itself is not updated. Instead its workshift is flagged as not
			// start-reported and stored again.
			if (w.StatusCode == HttpStatusCode.NotFound) {
				Logger.Warn(DEBUG_TAG, "Client activity start, server is reporting NotFound most likely the workshift hasnt been started correct, remarking workshift as NOT reported");
				var workshift = await modelManager.GetWorkshiftById(clientActivity.WorkshiftId);
				if (workshift != null) {
					workshift.StartReported = false;
					await modelManager.StoreWorkshift(workshift);
				} else {
					// This branch only logs, so the activity state is still returned unchanged.
					Logger.Warn(DEBUG_TAG, string.Format("Workshift {0} for ClientActivity {1} was not found, this is serious", clientActivity.WorkshiftId, clientActivity.ObjectId));
				}
			} else if (w.StatusCode == HttpStatusCode.BadRequest || w.StatusCode == HttpStatusCode.Conflict || VerifyHTTPStatusCode(w.StatusCode)) {
				Logger.Debug(DEBUG_TAG, "Client activity was started successfull");
				await clientActivity.UpdateWithServerStart(modelManager);
			} else {
				Logger.Warn(DEBUG_TAG, "Client activity was started unsuccessfull");
			}
			return clientActivity.CurrentState;
		}

	}
}
