/*
 * Sends the end of a performed workshift to the server and fetches planning data: ongoing ordered
 * services, planned workshifts, planned client activities, NFC tags and note types. Each call goes
 * through ServerApi, checks the status with VerifyHTTPStatusCode, reads the body as a string and
 * deserializes it with JsonHelper or JsonConvert. Only EndWorkshift and GetOngoingOrderedServices
 * catch and log exceptions; the other methods let them reach the caller. On a failed status, some
 * methods return null and others return a default-constructed response or a member of one.
 * EndWorkshift maps server status codes to a WorkshiftState through the workshift's own
 * UpdateWithServerEnd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using SharedCore.Helpers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Request;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Server.Response;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Response;
using SharedCore.Logging;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server
{
    public partial class ServerConnection : AbstractAssistedLivingServerConnector<ITimeAndAttendanceApi>
    {
        /// <summary>
        /// Returns workshift.State as it stands after the call, so an unmatched failure status or a
        /// caught exception leaves the caller with whatever state the workshift already had.
        /// </summary>
        public async Task<WorkshiftState> EndWorkshift(PerformedWorkshift workshift, ModelManager modelManager)
        {
            try
            {
                var endWorkshift = new JSONEndWorkshiftRequest();
                // A null EndTime is sent as DateTime.MinValue converted to UTC, so the request
                // always carries an end time string.
                if (workshift.EndTime != null)
                    endWorkshift.EndTime = workshift.EndTime.Value.GetISO8601UTCString();
                else
                    endWorkshift.EndTime = DateTime.MinValue.ToUniversalTime().GetISO8601UTCString();

                var jsonEndWorkshift = JsonConvert.SerializeObject(endWorkshift);
                var response = await ServerApi.PutEndWorkshift(workshift.ObjectId, jsonEndWorkshift);

                // BadRequest is tested before the generic status check so its body is read as
                // validation failures rather than treated as a plain failure.
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    var validationFailures = JsonHelper.DeserializeObject<JSONValidationFailuresResponse>(data);
                    var message = string.Empty;
                    // Repeated messages are skipped: two failures both reading "X" give "X" plus
                    // one newline. Because Contains is a substring test, a message that appears
                    // inside an earlier one is also dropped.
                    foreach (var failure in validationFailures.ValidationFailures)
                    {
                        if (!message.Contains(failure.Message))
                            message += $"{failure.Message}{Environment.NewLine}";
                    }

                    Logger.Debug(DEBUG_TAG, $"Server denied workshift end due to: {message}");
                    // The joined failure text is stored on the workshift together with the
                    // ValidationFailure state.
                    await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.ValidationFailure, message);
                }
                else if (response.StatusCode == HttpStatusCode.Conflict ||
                         response.StatusCode == HttpStatusCode.NotFound)
                {
                    // Conflict and NotFound are treated alike, and both set the Conflict state
                    // with an empty message.
                    Logger.Warn(DEBUG_TAG, "Workshift end is conflicting with server, end unsuccessfull");
                    await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.Conflict, string.Empty);
                }
                else if (VerifyHTTPStatusCode(response.StatusCode))
                {
                    Logger.Debug(DEBUG_TAG, "Workshift was ended successfull");
                    // Only a status accepted by VerifyHTTPStatusCode moves the workshift to
                    // EndedReported.
                    await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.EndedReported, string.Empty);
                }
                else
                {
                    // Any other status is only logged, and the workshift is not updated.
                    Logger.Warn(DEBUG_TAG, "Workshift was ended unsuccessfull");
                }
            }
            catch (Exception e)
            {
                // Failures in the request, in reading the body or in UpdateWithServerEnd are
                // logged and swallowed, and the method still returns the current state.
                Logger.Error(DEBUG_TAG, "Failed ending workshift", e);
            }

            return workshift.State;
        }

        public async Task<List<JSONOrderedService>> GetOngoingOrderedServices(string clientId, string organizationId)
        {
            // Created up front so that a failed status or a caught exception returns the Services
            // of a new, unfilled response instead of throwing here.
            var services = new JSONOrderedServicesResponse();
            try
            {
                // The single organization id is wrapped in a one-element list for the API call.
                var serverResponse = await ServerApi.GetClientsOngoingOrderedServices(clientId,
                    new List<string> {organizationId});
                if (VerifyHTTPStatusCode(serverResponse.StatusCode))
                {
                    var response = await serverResponse.Content.ReadAsStringAsync();
                    services = JsonHelper.DeserializeObject<JSONOrderedServicesResponse>(response);
                }
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, "Failed getting ongoing ordered services", e);
            }

            return services.Services;
        }

        public async Task<JsonPlannedWorkshift> GetPlannedWorkShift(string plannedWorkshiftId)
        {
            // Stays null unless the status check passes, so a failed request yields a null planned
            // workshift.
            JSONPlannedWorkshiftResponse getPlannedWorkshiftResponse = null;

            // No try block here: network or deserialization exceptions propagate to the caller.
            var response = await ServerApi.GetPlannedWorkshift(plannedWorkshiftId);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                var serverResponse = await response.Content.ReadAsStringAsync();
                getPlannedWorkshiftResponse =
                    JsonConvert.DeserializeObject<JSONPlannedWorkshiftResponse>(serverResponse);
            }

            return getPlannedWorkshiftResponse?.PlannedWorkShift;
        }

        public async Task<List<JsonPlannedClientActivities>> GetUpcomingPlannedClientActivities(string clientId,
            List<string> organizations)
        {
            // A fresh response object is used as the fallback, so a failed status returns its
            // ClientActivities rather than null from this method.
            JSONPlannedClientActivitiesForClientResponse plannedClientActivities =
                new JSONPlannedClientActivitiesForClientResponse();

            var response = await ServerApi.GetPlannedClientActivitiesForClient(clientId, organizations);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                var serverResponse = await response.Content.ReadAsStringAsync();
                plannedClientActivities =
                    JsonHelper.DeserializeObject<JSONPlannedClientActivitiesForClientResponse>(
                        serverResponse);
            }

            return plannedClientActivities.ClientActivities;
        }

        /// <summary>
        /// Gets planned shifts for a resource within an organization.
        /// </summary>
        /// <param name="resourceId">The resource id</param>
        /// <param name="organizationId">The organisations id</param>
        /// <param name="start">Timespan start</param>        
        public async Task<JSONPlannedWorkshiftsResponse> GetPlannedShiftsFromServer(string resourceId, string organizationId, DateTime start)
        {
            // On a failed status the whole default-constructed response is returned, not null.
            var plannedWorkshifts = new JSONPlannedWorkshiftsResponse();
            var response = await ServerApi.GetPlannedWorkshifts(resourceId, new List<string> { organizationId });
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                var serverResponse = await response.Content.ReadAsStringAsync();
                plannedWorkshifts = JsonHelper.DeserializeObject<JSONPlannedWorkshiftsResponse>(serverResponse);
            }
            return plannedWorkshifts;
        }

        public async Task<JSONNFCTagsResponse> GetNFCTags(List<string> organizations)
        {
            // Returns null when the status check fails; exceptions are not caught.
            var response = await ServerApi.GetNFCTags(organizations);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                var content = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<JSONNFCTagsResponse>(content);
            }

            return null;
        }

        /// <summary>
        /// Internal and without a try block; it yields null when the server status is not accepted.
        /// </summary>
        internal async Task<JSONNoteTypesResponse> GetNoteTypes()
        {
            JSONNoteTypesResponse serverResponse = null;
            var response = await ServerApi.GetNoteTypes();
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                var content = await response.Content.ReadAsStringAsync();
                serverResponse =
                    JsonConvert.DeserializeObject<JSONNoteTypesResponse>(content);
            }

            return serverResponse;
        }
    }
}
