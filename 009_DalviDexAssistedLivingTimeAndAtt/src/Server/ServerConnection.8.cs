using LinkerCore;
using Newtonsoft.Json;
using SharedCore;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Settings.Model;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.Server.Response;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Request;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Response;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server
{
    public partial class ServerConnection : AbstractAssistedLivingServerConnector<ITimeAndAttendanceApi>
    {
        /// <summary>
        /// Method for updating an already existing ClientActivity with start information 
        /// </summary>
        public async Task<ActivityState> StartClientActivity(PerformedClientActivity clientActivity, ModelManager modelManager)
        {
            JSONStartClientActivityRequest updatedActivity = new JSONStartClientActivityRequest
            {
                ClientId = clientActivity.ClientId,
                OrganizationId = clientActivity.OrganizationId,
                PlannedActivityId = clientActivity.PlannedId
            };

            // Only one receipt field is filled, chosen by the start receipt type; for any other
            // type none of LockId, NFCTag, QRCode or BluetoothTag is set.
            if (clientActivity.StartActivityReceiptType == RenritoObjectType.Lock)
            {
                updatedActivity.LockId = clientActivity.StartActivityReceiptDeviceId;
            }
            else if (clientActivity.StartActivityReceiptType == RenritoObjectType.NFCTag)
            {
                updatedActivity.NFCTag = clientActivity.StartActivityReceiptDeviceId;
            }
            else if (clientActivity.StartActivityReceiptType == RenritoObjectType.QRCode)
            {
                updatedActivity.QRCode = clientActivity.StartActivityReceiptDeviceId;
            }
            else if (clientActivity.StartActivityReceiptType == RenritoObjectType.BluetoothTag)
            {
                updatedActivity.BluetoothTag = clientActivity.StartActivityReceiptDeviceId;
            }

            // StartTime and StartedAt always carry the same value. Without a local start time both
            // are sent as DateTime.MinValue in UTC rather than left out, so the request never
            // lacks the fields.
            if (clientActivity.StartTime != null) {
                updatedActivity.StartTime = DateTimeHandler.GetISO8601UTCString(clientActivity.StartTime.Value);
                updatedActivity.StartedAt = DateTimeHandler.GetISO8601UTCString(clientActivity.StartTime.Value);
            } else {
                updatedActivity.StartTime = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
                updatedActivity.StartedAt = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
            }

            string updateJson = JsonConvert.SerializeObject(updatedActivity);

            HttpResponseMessage response = await ServerApi.PutStartClientActivity(clientActivity.WorkshiftId, clientActivity.ObjectId, updateJson);
            // NotFound clears StartReported on the parent workshift so that the workshift start is
            // reported again; the activity itself is left unchanged and keeps its current state.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                Logger.Warn(DEBUG_TAG, "Client activity start, server is reporting NotFound most likely the workshift hasnt been started correct, remarking workshift as NOT reported", null, "StartClientActivity");

                // A missing local workshift cannot be re-marked, so only a warning is logged and
                // nothing else changes.
                PerformedWorkshift workshift = await modelManager.GetWorkshiftById(clientActivity.WorkshiftId);
                if (workshift != null)
                {
                    workshift.StartReported = false;
                    await modelManager.StoreWorkshift(workshift);
                }
                else
                {
                    Logger.Warn(DEBUG_TAG, $"Workshift {clientActivity.WorkshiftId} for ClientActivity {clientActivity.ObjectId} was not found, this is serious", null, "StartClientActivity");
                }
            }
            else if (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.Conflict || VerifyHTTPStatusCode(response.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, "Client activity was started successfull", "StartClientActivity");

                await clientActivity.UpdateWithServerStart(modelManager, string.Empty);
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Client activity was started unsuccessfull", null, "StartClientActivity");
            }

            return clientActivity.CurrentState;
        }

        /// <summary>
        /// Method for updating an already existing ResourceActivity with start information 
        /// </summary>
        public async Task<ActivityState> StartResourceActivity(PerformedResourceActivity resourceActivity, ModelManager modelManager)
        {
            JsonStartResourceActivityRequest updatedActivity = new JsonStartResourceActivityRequest
            {
                OrganizationId = resourceActivity.OrganizationId,
                PlannedActivityId = resourceActivity.PlannedId
            };

            // Same rule as for client activities: both time fields hold the same value, and a
            // missing start time is sent as DateTime.MinValue in UTC.
            if (resourceActivity.StartTime != null) {
                updatedActivity.StartTime = DateTimeHandler.GetISO8601UTCString(resourceActivity.StartTime.Value);
                updatedActivity.StartedAt = DateTimeHandler.GetISO8601UTCString(resourceActivity.StartTime.Value);
            } else {
                updatedActivity.StartTime = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
                updatedActivity.StartedAt = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
            }

            string updateJson = JsonConvert.SerializeObject(updatedActivity);

            HttpResponseMessage response = await ServerApi.PutStartResourceActivity(resourceActivity.WorkshiftId, resourceActivity.ObjectId, updateJson);
            // NotFound is handled as for client activities: the workshift is flagged as not
            // start-reported so its start is sent again.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                Logger.Warn(DEBUG_TAG, "Resource activity start, server is reporting NotFound most likely the workshift hasnt been started correct, remarking workshift as NOT reported", null, "StartResourceActivity");

                PerformedWorkshift workshift = await modelManager.GetWorkshiftById(resourceActivity.WorkshiftId);
                if (workshift != null)
                {
                    workshift.StartReported = false;
                    await modelManager.StoreWorkshift(workshift);
                }
                else
                {
                    Logger.Warn(DEBUG_TAG, $"Workshift {resourceActivity.WorkshiftId} for ClientActivity {resourceActivity.ObjectId} was not found, this is serious", null, "StartResourceActivity");
                }
            }
            else if (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.Conflict || VerifyHTTPStatusCode(response.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, "Resource activity was started successfull", "StartResourceActivity");

                await resourceActivity.UpdateWithServerStart(modelManager, string.Empty);
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Resource activity was started unsuccessfull", null, "StartResourceActivity");
            }

            return resourceActivity.CurrentState;
        }

        /// <summary>
        /// Method for updating an already existing Workshift with start information
        /// </summary>
        public async Task<WorkshiftState> StartWorkshift(PerformedWorkshift workshift, ModelManager modelManager)
        {
            // The device id comes from the core settings, so every start request names the device
            // that sent it.
            JSONStartWorkshiftRequest updatedWorkshift = new JSONStartWorkshiftRequest
            {
                DeviceId = settingsManager.GetCoreSetting<string>(SharedSettingTypes.DeviceId),
                OrganizationId = workshift.OrganizationId,
                PlannedWorkShiftId = workshift.PlannedId,
                ResourceId = workshift.ResourceId,
                StartTime = DateTimeHandler.GetISO8601UTCString(workshift.StartTime)
            };

            string updateJson = JsonConvert.SerializeObject(updatedWorkshift);

            HttpResponseMessage response = await ServerApi.PutStartWorkshift(workshift.ObjectId, updateJson);
            // The body of a BadRequest is read as a list of validation failures. Each distinct
            // message is kept once, one per line, and stored with the ValidationFailure state.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                string returnString = await response.Content.ReadAsStringAsync();
                JSONValidationFailuresResponse validationFailures = JsonHelper.DeserializeObject<JSONValidationFailuresResponse>(returnString);
                string failedMessages = string.Empty;
                foreach (JSONValidationFailure failure in validationFailures.ValidationFailures) {
                    // The check is a substring test on the text built so far, so a message
                    // contained in an earlier one is also skipped.
                    if (!failedMessages.Contains(failure.Message)) {
                        failedMessages += failure.Message + System.Environment.NewLine;
                    }
                }
                Logger.Debug(DEBUG_TAG, $"Server denied workshift start due to: {failedMessages}", "StartWorkshift");
                await workshift.UpdateWithServerStart(modelManager, WorkshiftState.ValidationFailure, failedMessages);
            }
            else if (response.StatusCode == HttpStatusCode.Conflict)
            {
                Logger.Warn(DEBUG_TAG, "Workshift start is conflicting with server, start unsuccessfull", null, "StartWorkshift");
                await workshift.UpdateWithServerStart(modelManager, WorkshiftState.Conflict);
            }
            else if (VerifyHTTPStatusCode(response.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, "Workshift was started successfull", "StartWorkshift");
                // Only Ongoing moves to OngoingReported; any other state is kept as it is while
                // the server start is still recorded.
                if (workshift.State == WorkshiftState.Ongoing)
                {
                    await workshift.UpdateWithServerStart(modelManager, WorkshiftState.OngoingReported);
                }
                else
                {
                    await workshift.UpdateWithServerStart(modelManager, workshift.State);
                }
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Workshift was started unsuccessfull", null, "StartWorkshift");
            }

            return workshift.State;
        }

        /// <summary>
        /// Returns true only when the status code passes VerifyHTTPStatusCode. The file at
        /// report.Path has to exist when this is called.
        /// </summary>
        public async Task<bool> UploadReport(DalviDex.AssistedLiving.Model.Reports.Report report)
        {
            Stream stream = System.IO.File.OpenRead(report.Path);

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, ServerHelper.GetFullServerURL(ServerSettings, "/api/report"));
            request.Content = new StreamContent(stream);
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("text/csv");
            // The server gets the file name through this header, with ".csv" added to
            // report.FileName.
            request.Content.Headers.Add("X-Filename", report.FileName + ".csv");
            HttpResponseMessage response = await HttpClient.SendAsync(request);

            return VerifyHTTPStatusCode(response.StatusCode);
        }
    }
}
