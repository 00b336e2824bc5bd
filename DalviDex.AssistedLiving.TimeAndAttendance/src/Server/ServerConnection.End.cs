/*
 * Reports the end of a resource activity and of a workshift to the server, and turns each HTTP
 * status into a local state through UpdateWithServerEnd. The resource activity sends a JSON body
 * with its end time and performed task. The workshift end sends only its id, with an empty body.
 * In both methods BadRequest stores the server's validation message, Conflict sets Conflict,
 * NotFound only logs, and a status accepted by VerifyHTTPStatusCode sets EndedReported. Neither
 * method catches exceptions, unlike EndWorkshift, which also treats NotFound as Conflict.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server;
using SharedResources;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Request;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Response;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server
{
    public partial class ServerConnection : AbstractAssistedLivingServerConnector<ITimeAndAttendanceApi>
    {


        #region TimeAndAttendance specific methods

        /// <summary>
        /// Ends a resource activity on the server and stores the outcome, following the same status
        /// handling as EndClientActivity; returns the activity's state after that update.
        /// </summary>
        public async Task<ActivityState> EndResourceActivity(PerformedResourceActivity resourceActivity, ModelManager modelManager)
        {
            // Only EndTime, EndedAt and an optional performed task are sent, and edited times are
            // not consulted here, unlike in the edit requests.
            var request = new JsonEndResourceActivityRequest();
            if (resourceActivity.EndTime != null)
            {
                // Both fields get the same recorded end time, so EndedAt is never a separate
                // timestamp.
                request.EndTime = DateTimeHandler.GetISO8601UTCString(resourceActivity.EndTime.Value);
                request.EndedAt = DateTimeHandler.GetISO8601UTCString(resourceActivity.EndTime.Value);
            }
            else
            {
                // Without an end time, both fields carry DateTime.MinValue converted to UTC, so
                // the request never omits them.
                request.EndTime = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
                request.EndedAt = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
            }

            // A missing resource task leaves PerformedTask unset rather than mapping a null model.
            var performedTask = await resourceActivity.GetResourceTask(modelManager, false);
            if (performedTask != null)
                request.PerformedTask = this.Mapper.MapFromModel<JsonPerformedResourceTask>(performedTask);

            string content = JsonConvert.SerializeObject(request);

            // The URL carries the workshift id and the activity's id, and the body is the
            // serialized request.
            var result = await ServerApi.PutEndResourceActivity(resourceActivity.WorkshiftId, resourceActivity.ObjectId, content);
            if (result.StatusCode == HttpStatusCode.BadRequest)
            {
                // The validation text read from the response becomes the reason stored with the
                // ValidationFailure state.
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
                // NotFound only logs, so the activity keeps its current state and the returned
                // value is the one from before the call.
                Logger.Warn(DEBUG_TAG, string.Format("Server reporting NotFound Ending ClientActivity {0} or Workshift {1} is proberly not found on server, end unsuccessfull", resourceActivity.ObjectId, resourceActivity.WorkshiftId));
            }
            else if (VerifyHTTPStatusCode(result.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, "Resource activity was ended successfull");
                // Only a status accepted by VerifyHTTPStatusCode moves the activity to
                // EndedReported.
                await resourceActivity.UpdateWithServerEnd(modelManager, ActivityState.EndedReported, string.Empty);
            }
            else
            {
                // Any status not matched above leaves the activity's state untouched.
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
            var result = await ServerApi.PutEndWorkshift(workshift.ObjectId, string.Empty);
            // NotFound is handled differently here than in EndWorkshift. This method only logs it
            // and leaves the workshift state as it was, while EndWorkshift marks the shift
            // Conflict.
            if(result.StatusCode == HttpStatusCode.BadRequest)
            {
                var text = await GetValidationFailureMessage(result);
                Logger.Debug(DEBUG_TAG, string.Format("Server denied workshift end due to: {0}", text));
                // The server's validation message is stored with the workshift as the reason for
                // the ValidationFailure state.
                await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.ValidationFailure, text);
            }
            else if(result.StatusCode == HttpStatusCode.Conflict)
            {
                Logger.Warn(DEBUG_TAG, "Workshift end is conflicting with server, end unsuccessfull");
                await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.Conflict, string.Empty);
            }
            else if (result.StatusCode == HttpStatusCode.NotFound)
            {
                Logger.Warn(DEBUG_TAG, string.Format("Server reporting NotFound Ending Workshift: {0} is proberly not found on server, end unsuccessfull", workshift.ObjectId));
            }
            else if (VerifyHTTPStatusCode(result.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, "Workshift was ended successfull");
                await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.EndedReported, string.Empty);
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Workshift was ended unsuccessfull");
            }


            // Returns the workshift's state after any update, or unchanged on NotFound or any
            // other unaccepted status.
            return workshift.State;
        }

        #endregion


    }
}
