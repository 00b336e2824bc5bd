/*
 * Sends delete requests for performed client activities, resource activities and workshifts
 * through ServerApi, then records the server's answer on the local object. Each method makes one
 * awaited call and checks the status in a fixed order: BadRequest, Conflict, NotFound, then
 * VerifyHTTPStatusCode. Every matched branch calls UpdateWithServerEnd with the Deleted state and
 * the caller's ModelManager. Only BadRequest passes a non-empty message, which
 * GetValidationFailureMessage reads from the response. A status that matches none of the branches
 * leaves the local object untouched.
 */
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
    public partial class ServerConnection : AbstractAssistedLivingServerConnector<ITimeAndAttendanceApi>
    {
        /// <summary>
        /// Perform a HTTP Service call
        ///
        /// Executes DeleteClientActivity and validate status and responses.
        /// </summary>
        /// <param name="clientActivity"></param>
        /// <param name="modelManager"></param>
        public async Task DeleteClientActivity(PerformedClientActivity clientActivity, ModelManager modelManager)
        {
            // The activity is addressed by both its owning workshift id and its own ObjectId.
            var response = await ServerApi.DeleteClientActivity(clientActivity.WorkshiftId, clientActivity.ObjectId);
            // The three specific statuses are tested before VerifyHTTPStatusCode, so they are
            // handled here whatever that check would say about them.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                // The message is awaited before logging so the same text goes to both the log and
                // the stored state.
                var message = await GetValidationFailureMessage(response);
                Logger.Debug(DEBUG_TAG, $"Server denied delete ClientActivity {clientActivity.ObjectId} due to: {message}");
                // Even a rejected delete ends in the Deleted state; the server's reason is kept
                // with it.
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.Deleted, message);
            }
            else if (response.StatusCode == HttpStatusCode.Conflict)
            {
                Logger.Debug(DEBUG_TAG, $"Server denied delete ClientActivity {clientActivity.ObjectId} due to Conflict");
                // A Conflict stores an empty message, unlike BadRequest, so no reason is kept.
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.Deleted, string.Empty);
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                Logger.Debug(DEBUG_TAG, $"Server couldnt find ClientActivity {clientActivity.ObjectId} to be deleted");
                // A missing server record is treated like a completed delete, so later calls do
                // not try to delete it again.
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.Deleted, string.Empty);
            }
            else if (VerifyHTTPStatusCode(response.StatusCode))
            {
                // Any status outside the three above reaches this branch. If VerifyHTTPStatusCode
                // rejects it, nothing is updated and the activity keeps its previous state.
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
            // This follows the same status order and outcomes as DeleteClientActivity, but for a
            // resource activity.
            var response = await ServerApi.DeleteResourceActivity(resourceActivity.WorkshiftId, resourceActivity.ObjectId);
            // BadRequest is the only branch that reads the response body.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                var message = await GetValidationFailureMessage(response);
                Logger.Debug(DEBUG_TAG, $"Server denied delete ResourceActivity {resourceActivity.ObjectId} due to: {message}");
                await resourceActivity.UpdateWithServerEnd(modelManager, ActivityState.Deleted, message);
            }
            else if (response.StatusCode == HttpStatusCode.Conflict)
            {
                // Conflict is logged and the activity is still stored as Deleted with no message.
                Logger.Debug(DEBUG_TAG, $"Server denied delete ResourceActivity {resourceActivity.ObjectId} due to Conflict, marking it deleted anyway");
                await resourceActivity.UpdateWithServerEnd(modelManager, ActivityState.Deleted, string.Empty);
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                // NotFound also ends as Deleted, which keeps the local copy in line with the
                // server.
                Logger.Debug(DEBUG_TAG, $"Server couldnt find ResourceActivity {resourceActivity.ObjectId} to be deleted, lets mark for deletion in app");
                await resourceActivity.UpdateWithServerEnd(modelManager, ActivityState.Deleted, string.Empty);
            }
            else if (VerifyHTTPStatusCode(response.StatusCode))
            {
                // If VerifyHTTPStatusCode returns false here, the method returns without logging
                // or updating anything.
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
            // The workshift id is sent twice: in this JSON body and as the first argument of the
            // call below.
            string jsonDeleteWorkshiftRequest = JsonConvert.SerializeObject(deleteWorkshiftRequest);

            // Unlike the activity deletes, this call carries a serialized request body.
            HttpResponseMessage response = await ServerApi.DeleteWorkshift(workshift.ObjectId, jsonDeleteWorkshiftRequest);

            // The branches below follow the same order as the activity deletes.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                // Request not accepted
                string message = await GetValidationFailureMessage(response);
                Logger.Debug(DEBUG_TAG, $"Server denied delete workshift {workshift.ObjectId} due to: {message}");

                // The validation message is stored together with the Deleted workshift state.
                await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.Deleted, message);

            }
            else if (response.StatusCode == HttpStatusCode.Conflict)
            {
                // A Conflict ends in Deleted with an empty message.
                Logger.Debug(DEBUG_TAG, $"Server denied delete workshift {workshift.ObjectId} due to Conflict");
                await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.Deleted, string.Empty);
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                // A workshift the server cannot find is still marked Deleted locally.
                Logger.Debug(DEBUG_TAG, $"Server couldnt find workshift {workshift.ObjectId} to be deleted");
                await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.Deleted, string.Empty);
            }
            else if (VerifyHTTPStatusCode(response.StatusCode))
            {
                // A status that is neither one of the three above nor accepted by
                // VerifyHTTPStatusCode leaves the workshift unchanged.
                Logger.Debug(DEBUG_TAG, $"Server delete workshift {workshift.ObjectId} Successfully");
                await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.Deleted, string.Empty);
            }
        }
    }
}
