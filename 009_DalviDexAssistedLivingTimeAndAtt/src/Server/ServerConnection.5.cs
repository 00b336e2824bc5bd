using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server;
using SharedResources;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.JSONConstants;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Request;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Response;
using DalviDex.AssistedLiving.DigitalKey.Model;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server
{
    public partial class ServerConnection : AbstractAssistedLivingServerConnector<ITimeAndAttendanceApi>
    {


        #region TimeAndAttendance specific methods

        /// <summary>
        /// Ends a client activity
        /// </summary>
        public async Task<ActivityState> EndClientActivity(PerformedClientActivity clientActivity, ModelManager modelManager)
        {
            // The lists start empty rather than null, so the serialized request carries empty
            // arrays when the activity has no notes, services or times.
            var request = new JSONEndClientActivityRequest()
            {
                ProvidedServices = new List<JSONProvidedService>(),
                SpecifiedTimes = new List<JSONSpecifiedTime>(),
                Notes = new List<JSONNote>()
            };

            // Only one receipt field is set, chosen by the receipt type; any other type sends none
            // of LockId, NFCTag, QRCode or BluetoothTag.
            if (clientActivity.EndActivityReceiptType == RenritoObjectType.RenritoLockId)
                request.LockId = clientActivity.EndActivityReceiptDeviceId;
            else if (clientActivity.EndActivityReceiptType == RenritoObjectType.NFCTAG)
                request.NFCTag = clientActivity.EndActivityReceiptDeviceId;
            else if (clientActivity.EndActivityReceiptType == RenritoObjectType.QRCode)
                request.QRCode = clientActivity.EndActivityReceiptDeviceId;
            else if (clientActivity.EndActivityReceiptType == RenritoObjectType.BluetoothTag)
                request.BluetoothTag = clientActivity.EndActivityReceiptDeviceId;
            if (clientActivity.EndTime != null)
            {
                // EndTime and EndedAt both take the same recorded end time, converted to an ISO
                // 8601 UTC string.
                request.EndTime = DateTimeHandler.GetISO8601UTCString(clientActivity.EndTime.Value);
                request.EndedAt = DateTimeHandler.GetISO8601UTCString(clientActivity.EndTime.Value);
            }
            else
            {
                // With no end time recorded, DateTime.MinValue is sent for both EndTime and
                // EndedAt instead of leaving them out, so the request always carries both fields.
                request.EndTime = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
                request.EndedAt = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
            }
            request.DoubleManned = clientActivity.IsDoubleManned;

            // Notes, services and specified times are mapped in the order the model returns them.
            foreach (var note in await clientActivity.GetNotes(modelManager, false))
            {
                request.Notes.Add(this.Mapper.MapFromModel<JSONNote>(note));
            }


            foreach (var service in await clientActivity.GetProvidedServices(modelManager, false))
            {
                request.ProvidedServices.Add(this.Mapper.MapFromModel<JSONProvidedService>(service));
            }

            foreach (var time in await clientActivity.GetSpecifiedTimes(modelManager, false))
            {
                request.SpecifiedTimes.Add(this.Mapper.MapFromModel<JSONSpecifiedTime>(time));
            }
            var content = JsonConvert.SerializeObject(request);

            var result = await ServerApi.PutEndClientActivity(clientActivity.WorkshiftId, clientActivity.ObjectId, content);
            // BadRequest, Conflict and NotFound are checked before VerifyHTTPStatusCode, so these
            // codes get their own handling whatever that check would say about them.
            if(result.StatusCode == HttpStatusCode.BadRequest)
            {
                var s = await GetValidationFailureMessage(result);
                Logger.Debug(DEBUG_TAG, string.Format("Server denied client activity end due to: {0}", s));
                // The server's validation message is stored with the activity as the reason for
                // the ValidationFailure state.
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.ValidationFailure, s);
            }
            else if(result.StatusCode == HttpStatusCode.Conflict)
            {
                Logger.Warn(DEBUG_TAG, "Client activity end is conflicting with server, end unsuccessfull");
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.Conflict, string.Empty);
            }
            else if (result.StatusCode == HttpStatusCode.NotFound)
            {
                // NotFound leaves the stored state untouched, so the activity keeps the state it
                // had before this call and the caller sees that unchanged state returned.
                Logger.Warn(DEBUG_TAG, string.Format("Server reporting NotFound Ending ClientActivity {0} or Workshift {1} is proberly not found on server, end unsuccessfull", clientActivity.ObjectId, clientActivity.WorkshiftId));
            }
            else if (VerifyHTTPStatusCode(result.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, "Client activity was ended successfull");
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.EndedReported, string.Empty);
            }
            else
            {
                // Any other unaccepted status leaves the activity state unchanged, the same as
                // NotFound.
                Logger.Warn(DEBUG_TAG, "Client activity was ended unsuccessfull");
            }

            // The state is read after any UpdateWithServerEnd call, so it reflects the outcome
            // stored for this response.
            return clientActivity.CurrentState;
        }

        /// <summary>
        /// Ends a resource activity on the server and stores the outcome, following the same status
        /// handling as EndClientActivity; returns the activity's state after that update.
        /// </summary>
        public async Task<ActivityState> EndResourceActivity(PerformedResourceActivity resourceActivity, ModelManager modelManager)
        {
            var request = new JsonEndResourceActivityRequest();
            if (resourceActivity.EndTime != null)
            {
                request.EndTime = DateTimeHandler.GetISO8601UTCString(resourceActivity.EndTime.Value);
                request.EndedAt = DateTimeHandler.GetISO8601UTCString(resourceActivity.EndTime.Value);
            }
            else
            {
                request.EndTime = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
                request.EndedAt = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
            }

            // A missing resource task leaves PerformedTask unset rather than mapping a null model.
            var performedTask = await resourceActivity.GetResourceTask(modelManager, false);
            if (performedTask != null)
                request.PerformedTask = this.Mapper.MapFromModel<JsonPerformedResourceTask>(performedTask);

            string content = JsonConvert.SerializeObject(request);

            var result = await ServerApi.PutEndResourceActivity(resourceActivity.WorkshiftId, resourceActivity.ObjectId, content);
            if (result.StatusCode == HttpStatusCode.BadRequest)
            {
                var s = await GetValidationFailureMessage(result);
                Logger.Debug(DEBUG_TAG, string.Format("Server denied resource activity end due to: {0}", s));
                await resourceActivity.UpdateWithServerEnd(modelManager, ActivityState.ValidationFailure, s);
            }
            else if(result.StatusCode == HttpStatusCode.Conflict)
            {
                Logger.Warn(DEBUG_TAG, "Resource activity end is conflicting with server, end unsuccessfull");
                await resourceActivity.UpdateWithServerEnd(modelManager, ActivityState.Conflict, string.Empty);
            }
            else if(result.StatusCode == HttpStatusCode.NotFound)
            {
                Logger.Warn(DEBUG_TAG, string.Format("Server reporting NotFound Ending ClientActivity {0} or Workshift {1} is proberly not found on server, end unsuccessfull", resourceActivity.ObjectId, resourceActivity.WorkshiftId));
            }
            else if (VerifyHTTPStatusCode(result.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, "Resource activity was ended successfull");
                await resourceActivity.UpdateWithServerEnd(modelManager, ActivityState.EndedReported, string.Empty);
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Resource activity was ended unsuccessfull");
            }
            return resourceActivity.CurrentState;
        }

        /// <summary>
        /// Ends a workshift
        /// </summary>
        public async Task<WorkshiftState> EndWorkshiftActivity(PerformedWorkshift workshift, ModelManager modelManager)
        {

            // Only the workshift id is sent; no end time or other content goes with the workshift
            // end.
            var result = await ServerApi.PutEndWorkshift(workshift.WorkshiftId);
            if(result.StatusCode == HttpStatusCode.BadRequest)
            {
                var text = await GetValidationFailureMessage(result);
                Logger.Debug(DEBUG_TAG, string.Format("Server denied workshift end due to: {0}", text));
                // The server's validation message is stored with the workshift as the reason for
                // the ValidationFailure state.
                await workshift.UdpateWithServerEnd(modelManager, WorkshiftState.ValidationFailure, text);
            }
            else if(result.StatusCode == HttpStatusCode.Conflict)
            {
                Logger.Warn(DEBUG_TAG, "Workshift end is conflicting with server, end unsuccessfull");
                await workshift.UdpateWithServerEnd(modelManager, WorkshiftState.Conflict, string.Empty);
            }
            else if (result.StatusCode == HttpStatusCode.NotFound)
            {
                Logger.Warn(DEBUG_TAG, string.Format("Server reporting NotFound Ending Workshift: {0} is proberly not found on server, end unsuccessfull", workshift.WorkshiftId));
            }
            else if (VerifyHTTPStatusCode(result.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, "Workshift was ended successfull");
                await workshift.UdpateWithServerEnd(modelManager, WorkshiftState.EndedReported, string.Empty);
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Workshift was ended unsuccessfull");
            }


            // Returns the workshift's state after any update, or unchanged on NotFound or any
            // other unaccepted status.
            return workshift.CurrentState;
        }

        #endregion


    }
}
