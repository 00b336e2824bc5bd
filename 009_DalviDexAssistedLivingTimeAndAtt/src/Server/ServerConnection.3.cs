using System.Net;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server
{
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;

    using DalviDex.AssistedLiving.Server;
    using DalviDex.AssistedLiving.TimeAndAttendance.Model;
    using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;
    using DalviDex.AssistedLiving.TimeAndAttendance.Server.Request;
    using SharedCore.Logging;
    using Newtonsoft.Json;


    /// <summary>
    /// Time and attendance connector for TimeAppCore
    /// </summary>
    /// <seealso cref="AbstractAssistedLivingServerConnector{ITimeAndAttendanceApi}" />
    public class ServerConnection : AbstractAssistedLivingServerConnector<ITimeAndAttendanceApi>
    {
        /// <summary>
        /// Debug tag for logging.
        /// </summary>
        private readonly string DEBUG_TAG = typeof(ServerConnection).Name;

        #region Private methods
        /// <summary>
        /// Sends a submit report request to the submit report endpoint on server
        /// 
        /// Uses different parameters on server API depending on type of 
        /// report 
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        internal async Task<bool> SubmitReport(DalviDex.AssistedLiving.Model.Reports.Report report)
        {
            HttpResponseMessage response;

            // The branches are tested in order and the first matching type wins. A new report type
            // that derives from one of these must be checked before its base type. Any type not
            // listed here throws before a request is sent.
            if (report is ArrivedNFCReport arrivedNFCReport)
            {
                string nfcId = arrivedNFCReport.NFCId;
                JSONArrivedNFCReportRequest jsonReport =
                    Mapper.MapFromModel<JSONArrivedNFCReportRequest>(arrivedNFCReport);

                // The tag id is passed separately from the serialized body, so it is sent to the
                // API both as a call argument and inside the mapped JSON.
                response = await ServerApi.ReportNFCArrived(nfcId, JsonConvert.SerializeObject(jsonReport));
            }
            else if (report is WentNFCReport wentNFCReport)
            {
                string nfcId = wentNFCReport.NFCId;
                JSONWentNFCReportRequest jsonReport =
                    Mapper.MapFromModel<JSONWentNFCReportRequest>(wentNFCReport);

                response = await ServerApi.ReportNFCWent(nfcId, JsonConvert.SerializeObject(jsonReport));
            }
            else if (report is ArrivedBluetoothTagReport arrivedBluetoothTagReport)
            {
                string bluetoothTagId = arrivedBluetoothTagReport.BluetoothTagId;
                JsonArrivedBluetoothTagReportRequest jsonReport =
                    Mapper.MapFromModel<JsonArrivedBluetoothTagReportRequest>(arrivedBluetoothTagReport);

                response = await ServerApi.ReportBluetoothTagArrived(bluetoothTagId, JsonConvert.SerializeObject(jsonReport));
            }
            else if (report is WentBluetoothTagReport wentBluetoothTagReport)
            {
                string bluetoothTagId = wentBluetoothTagReport.BluetoothTagId;
                JsonWentBluetoothTagReportRequest jsonReport =
                    Mapper.MapFromModel<JsonWentBluetoothTagReportRequest>(wentBluetoothTagReport);

                response = await ServerApi.ReportBluetoothTagWent(bluetoothTagId, JsonConvert.SerializeObject(jsonReport));
            }
            else
            {
                throw new NotSupportedException($"{report.GetType()} rapporttypen hanteras inte");
            }

            // Only a status accepted by VerifyHTTPStatusCode counts as success. Every other status
            // returns false instead of throwing, so callers must check the result to know whether
            // the report reached the server.
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, $"SubmitReport was successfull");
                return true;
            }

            Logger.Debug(DEBUG_TAG, $"SubmitReport was unsuccessfull --------------");
            return false;
        }
        #endregion

        /// <summary>
        /// Perform a HTTP Service call
        ///
        /// Executes DeleteClientActivity and validate status and responses.
        /// </summary>
        /// <param name="clientActivity"></param>
        /// <param name="modelManager"></param>
        public async Task DeleteClientActivity(PerformedClientActivity clientActivity, ModelManager modelManager)
        {
            var response = await ServerApi.DeleteClientActivity(clientActivity.WorkshiftId, clientActivity.ObjectId);
            // BadRequest, Conflict, NotFound and success all mark the activity Deleted locally.
            // Only BadRequest stores the server's validation message. Any other status leaves the
            // local state untouched.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                var message = await GetValidationFailureMessage(response);
                Logger.Debug(DEBUG_TAG, $"Server denied delete ClientActivity {clientActivity.ObjectId} due to: {message}");
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.Deleted, message);
            }
            else if (response.StatusCode == HttpStatusCode.Conflict)
            {
                Logger.Debug(DEBUG_TAG, $"Server denied delete ClientActivity {clientActivity.ObjectId} due to Conflict");
                // Conflict still ends in Deleted, with an empty message.
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.Deleted, string.Empty);
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                Logger.Debug(DEBUG_TAG, $"Server couldnt find ClientActivity {clientActivity.ObjectId} to be deleted");
                // The server no longer has the activity, so it is marked Deleted here as well.
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.Deleted, string.Empty);
            }
            else if (VerifyHTTPStatusCode(response.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, $"Server delete ClientActivity {clientActivity.ObjectId} Successfully");
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.Deleted, string.Empty);
            }
        }

        /// <summary>
        /// Perform a HTTP Service call
        ///
        /// Executes DeleteResourceActivity and validate status and responses.
        /// </summary>
        /// <param name="resourceActivity"></param>
        /// <param name="modelManager"></param>
        public async Task DeleteResourceActivity(PerformedResourceActivity resourceActivity, ModelManager modelManager)
        {
            var response = await ServerApi.DeleteResourceActivity(resourceActivity.WorkshiftId, resourceActivity.ObjectId);
            // This follows the same status mapping as DeleteClientActivity. Other statuses leave
            // the resource activity unchanged.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                var message = await GetValidationFailureMessage(response);
                Logger.Debug(DEBUG_TAG, $"Server denied delete ResourceActivity {resourceActivity.ObjectId} due to: {message}");
                await resourceActivity.UpdateWithServerEnd(modelManager, ActivityState.Deleted, message);
            }
            else if (response.StatusCode == HttpStatusCode.Conflict)
            {
                Logger.Debug(DEBUG_TAG, $"Server denied delete ResourceActivity {resourceActivity.ObjectId} due to Conflict, marking it deleted anyway");
                await resourceActivity.UpdateWithServerEnd(modelManager, ActivityState.Deleted, string.Empty);
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                Logger.Debug(DEBUG_TAG, $"Server couldnt find ResourceActivity {resourceActivity.ObjectId} to be deleted, lets mark for deletion in app");
                await resourceActivity.UpdateWithServerEnd(modelManager, ActivityState.Deleted, string.Empty);
            }
            else if (VerifyHTTPStatusCode(response.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, $"Server delete ResourceActivity {resourceActivity.ObjectId} Successfully");
                await resourceActivity.UpdateWithServerEnd(modelManager, ActivityState.Deleted, string.Empty);
            }
        }

        /// <summary>
        /// Perform a HTTP Service call
        ///
        /// Executes DeleteWorkshift and validate status and responses.
        /// </summary>
        /// <param name="workshift"></param>
        /// <param name="modelManager"></param>
        /// <returns></returns>
        public async Task DeleteWorkshift(PerformedWorkshift workshift, ModelManager modelManager)
        {
            // Request to server
            JSONDeleteWorkshiftRequest deleteWorkshiftRequest = new JSONDeleteWorkshiftRequest()
            {
                WorkshiftId = workshift.ObjectId
            };
            // The workshift id is sent twice, as the API argument and inside the JSON body.
            string jsonDeleteWorkshiftRequest = JsonConvert.SerializeObject(deleteWorkshiftRequest);

            HttpResponseMessage response = await ServerApi.DeleteWorkshift(workshift.ObjectId, jsonDeleteWorkshiftRequest);

            // BadRequest, Conflict, NotFound and success all set the workshift to Deleted. Only
            // BadRequest keeps the validation message, and other statuses change nothing locally.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                // Request not accepted
                string message = await GetValidationFailureMessage(response);
                Logger.Debug(DEBUG_TAG, $"Server denied delete workshift {workshift.ObjectId} due to: {message}");

                await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.Deleted, message);

            }
            else if (response.StatusCode == HttpStatusCode.Conflict)
            {
                Logger.Debug(DEBUG_TAG, $"Server denied delete workshift {workshift.ObjectId} due to Conflict");
                await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.Deleted, string.Empty);
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                Logger.Debug(DEBUG_TAG, $"Server couldnt find workshift {workshift.ObjectId} to be deleted");
                await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.Deleted, string.Empty);
            }
            else if (VerifyHTTPStatusCode(response.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, $"Server delete workshift {workshift.ObjectId} Successfully");
                await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.Deleted, string.Empty);
            }
        }

        /// <summary>
        /// Perform a HTTP Service call
        ///
        /// Executes EditClientActivity and validate status and responses.
        ///
        /// Response: ActivityState
        /// </summary>
        /// <param name="clientActivity"></param>
        /// <param name="modelManager"></param>
        public async Task<ActivityState> EditClientActivity
            (PerformedClientActivity clientActivity, ModelManager modelManager)
        {
            // Convert data to correct request format
            JSONEditClientActivityRequest editClientActivityRequest =
                ClientActivityMapper.MapFromModel(clientActivity, Mapper);
            // Notes, provided services and specific times are loaded from local storage and
            // attached before serialization. Setting them after the SerializeObject call would
            // leave them out of the request.
            editClientActivityRequest.ActivityNotes =
                await modelManager.ActivityNoteDataFetcher.GetActivityNotesFor(clientActivity);
            editClientActivityRequest.ProvidedServices =
                await modelManager.ProvidedServiceDataFetcher.GetProvidedServicesForActivity(clientActivity);
            editClientActivityRequest.SpecificTimes =
                await modelManager.PerformedSpecifiedTimeDataFetcher.GetSpecifiedTimesForActivity(clientActivity);
            string jsonEditClientActivityRequest =
                JsonConvert.SerializeObject(editClientActivityRequest);

            // Request to server
            HttpResponseMessage response =
                await ServerApi.EditClientActivity(clientActivity.WorkshiftId, clientActivity.ObjectId, jsonEditClientActivityRequest);

            // Response parsing
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                // Request not accepted
                string message =
                    await GetValidationFailureMessage(response);

                // A rejected edit is stored as DoneADAP with the server's reason. This is the only
                // path that returns a state other than Done.
                await clientActivity.UpdateWithServerEnd
                    (modelManager, ActivityState.DoneADAP, message);

                Logger.Debug(DEBUG_TAG, $"Server denied edit ClientActivity {clientActivity.ObjectId} due to: {message}");
                return ActivityState.DoneADAP;
            } 

            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                var success = new JSONEditClientActivityResponse();

                // ContentLength is nullable, and a null length compares false. A body without a
                // declared length is therefore not read, and success keeps its defaults with
                // ServerResponseReceived false.
                if (response.Content != null && response.Content.Headers.ContentLength > 0)
                {
                    // Parse response
                    var json = await response.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(json))
                    {
                        success = JsonConvert.DeserializeObject<JSONEditClientActivityResponse>(json);
                        // This flag is set only when a non-empty body was parsed. It is how later
                        // code can tell a parsed reply from the default object.
                        success.ServerResponseReceived = true;
                    }
                }

                // Only timestamps the server returned are collected. A field missing from the
                // reply adds no entry.
                TimeStampCollection timeStamps = new TimeStampCollection();
                // Edit returns server timestamps.
                if (success.Began != null)
                {
                    timeStamps.Add(new TimeStamp
                    {
                        Type = StampType.Began,
                        Time = success.Began
                    });
                }
                if (success.BreakedAt != null)
                {
                    timeStamps.Add(new TimeStamp
                    {
                        Type = StampType.BreakedAt,
                        Time = success.BreakedAt
                    });
                }
                if (success.Dispatched != null)
                {
                    timeStamps.Add(new TimeStamp
                    {
                        Type = StampType.Dispatched,
                        Time = success.Dispatched
                    });
                }
                if (success.BreakAborted != null)
                {
                    // BreakAborted from the server is stored under StampType.TerminatedAt.
                    timeStamps.Add(new TimeStamp
                    {
                        Type = StampType.TerminatedAt,
                        Time = success.BreakAborted
                    });
                }
                if (success.ArriveAt != null)
                {
                    timeStamps.Add(new TimeStamp
                    {
                        Type = StampType.ArrivedAtClient,
                        Time = success.ArriveAt
                    });
                }
                if (success.Ended != null)
                {
                    timeStamps.Add(new TimeStamp
                    {
                        Type = StampType.Ended,
                        Time = success.Ended
                    });
                }
                // An empty collection is never passed on. An edit reply without timestamps
                // therefore leaves the stored stamps alone.
                if (timeStamps.Count > 0)
                {
                    await clientActivity.UpdateStampsList(timeStamps);
                }

                // Description is whatever the server sent. It stays at the default value when no
                // body was parsed.
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.Done, success.Description);

                // Update activity notes if they are reported to have changed
                if (success.NotesChanged.HasValue && success.NotesChanged.Value)
                {
                    await modelManager.ActivityNoteDataFetcher.AcknowledgeServerChangesForActivityWorkshift
                        (clientActivity.ObjectId, clientActivity.WorkshiftId);
                }

                // Update provided services if they are reported to have changed
                if (success.ProvidedServicesChanged.HasValue && success.ProvidedServicesChanged.Value)
                {
                    // Provided services are acknowledged only when the flag is explicitly true.
                    await modelManager.ProvidedServiceDataFetcher.AcknowledgeServerChangesForActivityWorkshift
                        (clientActivity.ObjectId, clientActivity.WorkshiftId);
                }

                // Update specified times if they are reported to have changed
                if (success.SpecificTimesReported.HasValue && success.SpecificTimesReported.Value)
                {
                    // Specified times are acknowledged only when SpecificTimesReported is
                    // explicitly true.
                    await modelManager.PerformedSpecifiedTimeDataFetcher.AcknowledgeServerChangesForActivityWorkshift
                        (clientActivity.ObjectId, clientActivity.WorkshiftId);
                }

                Logger.Debug(DEBUG_TAG, $"Server edit ClientActivity {clientActivity.ObjectId} Successfully");
                return ActivityState.Done;
            }

            // This is reached when the status is neither BadRequest nor accepted by
            // VerifyHTTPStatusCode. In that case the activity is not updated locally.
            return ActivityState.Done;
        }
    }
}
