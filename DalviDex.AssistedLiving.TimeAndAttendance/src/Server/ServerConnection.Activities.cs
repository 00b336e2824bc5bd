/*
 * Sends two activity updates to the server: the end of a client activity and the start of a
 * resource activity. Each method copies local model data into a JSON request object and serializes
 * it with Newtonsoft.Json. It then sends the body through ServerApi as a PUT, keyed by the
 * activity's workshift id and object id. The HTTP status of the reply decides what is written back
 * locally through the ModelManager. Both methods return the activity's CurrentState afterwards, so
 * the caller sees the new state, or the old one when the response led to no update.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server
{
    public partial class ServerConnection : DalviDex.AssistedLiving.Server.AbstractAssistedLivingServerConnector<ITimeAndAttendanceApi>
    {
        /// <summary>
        /// The ModelManager is used here both to read the activity's notes, services and specified
        /// times and to save the state the server's reply leads to.
        /// </summary>
        internal async Task<ActivityState> EndClientActivity(PerformedClientActivity clientActivity, ModelManager modelManager)
        {
            // The three lists start empty, so an activity with no notes, services or specified
            // times still serializes empty arrays rather than nulls.
            Server.Request.JSONEndClientActivityRequest request = new Server.Request.JSONEndClientActivityRequest()
            {
                ProvidedServices = new List<Server.Model.JSONProvidedService>(),
                SpecifiedTimes = new List<Server.Model.JSONSpecifiedTime>(),
                Notes = new List<Server.Model.JSONNote>()
            };
            // At most one of the four device fields is filled, chosen by the receipt type. A
            // PhysicalKey receipt goes into QRCode, and any other receipt type leaves all four
            // fields unset.
            if (clientActivity.EndActivityReceiptType == DigitalKey.Model.RenritoObjectType.Lock)
            {
                request.LockId = clientActivity.EndActivityReceiptDeviceId;
            }
            else if (clientActivity.EndActivityReceiptType == DigitalKey.Model.RenritoObjectType.NFC)
            {
                request.NFCTag = clientActivity.EndActivityReceiptDeviceId;
            }
            else if (clientActivity.EndActivityReceiptType == DigitalKey.Model.RenritoObjectType.PhysicalKey)
            {
                request.QRCode = clientActivity.EndActivityReceiptDeviceId;
            }
            else if (clientActivity.EndActivityReceiptType == DigitalKey.Model.RenritoObjectType.BluetoothTag)
            {
                request.BluetoothTag = clientActivity.EndActivityReceiptDeviceId;
            }
            // EndTime and EndedAt always carry the same ISO 8601 UTC string. Without an end time,
            // DateTime.MinValue converted to UTC is sent, so both fields are still filled.
            if (clientActivity.EndTime.HasValue)
            {
                request.EndTime = SharedCore.Helpers.DateTimeHandler.GetISO8601UTCString(clientActivity.EndTime.Value);
                request.EndedAt = SharedCore.Helpers.DateTimeHandler.GetISO8601UTCString(clientActivity.EndTime.Value);
            }
            else
            {
                request.EndTime = SharedCore.Helpers.DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
                request.EndedAt = SharedCore.Helpers.DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
            }
            request.DoubleManned = clientActivity.IsDoubleManned;
            // Each child collection is loaded through the ModelManager and awaited in turn, and
            // every item is mapped to its JSON counterpart in the order returned.
            foreach (ActivityNote note in await clientActivity.GetNotes(modelManager))
            {
                request.Notes.Add(Mapper.MapFromModel<Server.Model.JSONNote>(note));
            }

            foreach (ProvidedService providedService in await clientActivity.GetProvidedServices(modelManager))
            {
                request.ProvidedServices.Add(Mapper.MapFromModel<Server.Model.JSONProvidedService>(providedService));
            }

            foreach (PerformedSpecifiedTime specifiedTime in await clientActivity.GetSpecifiedTimes(modelManager))
            {
                request.SpecifiedTimes.Add(Mapper.MapFromModel<Server.Model.JSONSpecifiedTime>(specifiedTime));
            }

            string requestString = Newtonsoft.Json.JsonConvert.SerializeObject(request);
            // The PUT is addressed by the workshift id and the activity object id, and the
            // serialized JSON string is the body.
            var response = await ServerApi.PutEndClientActivity(clientActivity.WorkshiftId, clientActivity.ObjectId, requestString);
            // BadRequest, Conflict and NotFound are tested before VerifyHTTPStatusCode, so these
            // three codes always get their own handling whatever that check would say about them.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                // The server's validation text is read from the response and stored with the
                // ValidationFailure state, so it stays with the activity locally.
                string valFailMessage = await GetValidationFailureMessage(response);
                SharedCore.Logging.Logger.Debug(DEBUG_TAG, string.Format("Server denied client activity end due to: {0}", valFailMessage));
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.ValidationFailure, valFailMessage);
            }
            else if (response.StatusCode == HttpStatusCode.Conflict)
            {
                SharedCore.Logging.Logger.Warn(DEBUG_TAG, "Client activity end is conflicting with server, end unsuccessfull");
                // A conflict is stored with an empty message, unlike the validation failure above.
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.Conflict, string.Empty);
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                // NotFound is only logged. The activity is not updated, so the returned
                // CurrentState is the state it had before the call.
                SharedCore.Logging.Logger.Warn(DEBUG_TAG, String.Format("Server reporting NotFound Ending ClientActivity {0} or Workshift {1} is proberly not found on server, end unsuccessfull", clientActivity.ObjectId, clientActivity.WorkshiftId));

            }
            else if (VerifyHTTPStatusCode(response.StatusCode))
            {
                SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Client activity was ended successfull");
                // Only a status accepted by VerifyHTTPStatusCode, after the three codes above are
                // ruled out, moves the activity to EndedReported.
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.EndedReported, string.Empty);
            }
            else
            {
                // Any other status is only logged and leaves the local state unchanged.
                SharedCore.Logging.Logger.Warn(DEBUG_TAG, "Client activity was ended unsuccessfull");
            }
            return clientActivity.CurrentState;
        }

        /// <summary>
        /// Unlike the client end request, this request carries only the organization, the planned
        /// activity id and the start times.
        /// </summary>
        internal async Task<ActivityState> StartResourceActivity(PerformedResourceActivity resourceActivity, ModelManager modelManager)
        {
            var request = new Server.Request.JsonStartResourceActivityRequest()
            {
                OrganizationId = resourceActivity.OrganizationId,
                PlannedActivityId = resourceActivity.PlannedId
            };
            // Follows the same rule as the end times above: both fields get the same string, with
            // DateTime.MinValue in UTC when no start time is set.
            if (resourceActivity.StartTime.HasValue)
            {
                request.StartTime = SharedCore.Helpers.DateTimeHandler.GetISO8601UTCString(resourceActivity.StartTime.Value);
                request.StartedAt = SharedCore.Helpers.DateTimeHandler.GetISO8601UTCString(resourceActivity.StartTime.Value);
            }
            else
            {
                request.StartTime = SharedCore.Helpers.DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
                request.StartedAt = SharedCore.Helpers.DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
            }

            string data = Newtonsoft.Json.JsonConvert.SerializeObject((request));
            var response = await ServerApi.PutStartResourceActivity(resourceActivity.WorkshiftId, resourceActivity.ObjectId, data);
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                SharedCore.Logging.Logger.Warn(DEBUG_TAG, "Resource activity start, server is reporting NotFound most likely the workshift hasnt been started correct, remarking workshift as NOT reported");
                // On NotFound the activity itself is not updated. Instead, its workshift is looked
                // up and saved with StartReported cleared.
                PerformedWorkshift workshift = await modelManager.GetWorkshiftById(resourceActivity.WorkshiftId);
                if (workshift != null)
                {
                    workshift.StartReported = false;
                    await modelManager.StoreWorkshift(workshift);
                }
                else
                {
                    SharedCore.Logging.Logger.Warn(DEBUG_TAG, String.Format("Workshift {0} for ClientActivity {1} was not found, this is serious", resourceActivity.WorkshiftId, resourceActivity.ObjectId));
                }
            }
            else if (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.Conflict || VerifyHTTPStatusCode(response.StatusCode))
            {
                //OK, activity was correctly started 
                SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Resource activity was started successfull");
                // BadRequest and Conflict are handled the same way as statuses
                // VerifyHTTPStatusCode accepts, so any of them marks the activity as started, with
                // an empty message.
                await resourceActivity.UpdateWithServerStart(modelManager, string.Empty);
            }
            else
            {
                // Any other status is only logged, and the activity keeps its current state.
                SharedCore.Logging.Logger.Warn(DEBUG_TAG, "Resource activity was started unsuccessfull");
            }
            return resourceActivity.CurrentState;
        }
    }
}
