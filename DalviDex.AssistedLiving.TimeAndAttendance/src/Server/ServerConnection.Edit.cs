/*
 * Sends edits of client and resource activities to the server as JSON PUT requests and records the
 * server's answer on the local activity. Each method builds a request from the activity's times,
 * then adds related data loaded through the ModelManager. It serializes the request and calls
 * ServerApi with the activity's workshift id and object id. It then maps the HTTP status to an
 * ActivityState through UpdateWithServerEnd and returns the activity's CurrentState, which stays
 * as it was when the status matches none of the handled cases.
 */
using Xamarin.Forms;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Request;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Response;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Server.Request;
using DalviDex.AssistedLiving.Server.Response;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server
{
    /// <summary>
    /// Encapsulate all Server specific communication for time and attendance module
    /// </summary>
    public partial class ServerConnection : AbstractAssistedLivingServerConnector<ITimeAndAttendanceApi>
    {
        /// <summary>
        /// Builds a client activity edit from the activity's times, double-manned flag, notes,
        /// provided services and specified times, and returns the state the activity holds after
        /// the server replies.
        /// </summary>
        public async Task<ActivityState> EditClientActivity(PerformedClientActivity clientActivity, ModelManager modelManager)
        {
            // The three lists start empty so that an activity without notes, services or specified
            // times sends empty arrays, and the loops below can add to them without null checks.
            var requestParameter = new JSONEditClientActivityRequest()
            {
                ProvidedServices = new List<JSONProvidedService>(),
                SpecifiedTimes = new List<JSONSpecifiedTime>(),
                Notes = new List<JSONNote>()
            };

            // fill time
            if (clientActivity.EditedStartTime != null)
            {
                // An edited start time takes precedence over the recorded one, so a user
                // correction is what the server receives.
                requestParameter.StartTime = DateTimeHandler.GetISO8601UTCString(clientActivity.EditedStartTime.Value);

            }
            else if (clientActivity.StartTime != null)
            {
                requestParameter.StartTime = DateTimeHandler.GetISO8601UTCString(clientActivity.StartTime.Value);
            }
            else
            {
                requestParameter.StartTime = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime()); //give min value, so server will be able to detacht error
            }

            // The end time is resolved on its own with the same precedence, so an edited end can
            // go out together with the original start.
            if (clientActivity.EditedEndTime != null)
            {
                requestParameter.EndTime = DateTimeHandler.GetISO8601UTCString(clientActivity.EditedEndTime.Value);
            }
            else if (clientActivity.EndTime != null)
            {
                requestParameter.EndTime = DateTimeHandler.GetISO8601UTCString(clientActivity.EndTime.Value);
            }
            else
            {
                requestParameter.EndTime = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime()); //give min value, so server will be able to detacht error
            }

            // EditedAt has only one source, so it falls back straight to the minimum date.
            if (clientActivity.EditTime != null)
            {
                requestParameter.EditedAt = DateTimeHandler.GetISO8601UTCString(clientActivity.EditTime.Value);
            }
            else
            {
                requestParameter.EditedAt = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime()); //give min value, so server will be able to detacht error
            }
            // Copied as is; this flag is sent only for client activities.
            requestParameter.DoubleManned = clientActivity.IsDoubleManned;

            // fill Note
            ActivityNoteCollection notes = await clientActivity.GetNotes(modelManager, false).ConfigureAwait(false);
            // Each note is mapped one to one into the request, in the order the collection returns
            // them.
            foreach (var note in notes)
            {
                requestParameter.Notes.Add(Mapper.MapFromModel<JSONNote>(note));
            }

            // fill ProvidedServices
            ProvidedServiceCollection providedServices = await clientActivity.GetProvidedServices(modelManager, false).ConfigureAwait(false);

            foreach (var providedService in providedServices)
            {
                // Provided services are mapped the same way as notes; an empty collection leaves
                // the list empty.
                requestParameter.ProvidedServices.Add(Mapper.MapFromModel<JSONProvidedService>(providedService));
            }

            // fill SpecifiedTimes
            PerformedSpecifiedTimeCollection specifiedTimes = await clientActivity.GetSpecifiedTimes(modelManager, false).ConfigureAwait(false);

            foreach (var specifiedTime in specifiedTimes)
            {
                // Specified times complete the request body before it is serialized below.
                requestParameter.SpecifiedTimes.Add(Mapper.MapFromModel<JSONSpecifiedTime>(specifiedTime));
            }

            // request server
            var requestBody = Newtonsoft.Json.JsonConvert.SerializeObject(requestParameter);
            // The activity is addressed by its workshift id and object id, and the serialized JSON
            // string is passed as the body.
            System.Net.Http.HttpResponseMessage httpResponse = await this.ServerApi.PutEditClientActivity(clientActivity.WorkshiftId, clientActivity.ObjectId, requestBody).ConfigureAwait(false);
            //validate result
            if (httpResponse.StatusCode == HttpStatusCode.BadRequest)
            {
                // For 400 the server's validation message is read from the response and stored on
                // the activity with the ValidationFailure state.
                var message = await this.GetValidationFailureMessage(httpResponse).ConfigureAwait(false);
                Logger.Debug(DEBUG_TAG, string.Format("Server denied client activity edit due to: {0}", message));
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.ValidationFailure, message).ConfigureAwait(false);

            }
            else if (httpResponse.StatusCode == HttpStatusCode.Conflict || httpResponse.StatusCode == HttpStatusCode.NotFound)
            {
                // 409 and 404 are both treated as a conflict, and no message is stored.
                Logger.Warn(DEBUG_TAG, "Client activity edit is conflicting with server, edit unsuccessfull", null);
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.Conflict, string.Empty).ConfigureAwait(false);
            }
            else if (this.VerifyHTTPStatusCode(httpResponse.StatusCode))
            {
                // The general status check runs only after 400, 409 and 404 have been handled, so
                // those codes keep their own states even if the check would accept them.
                Logger.Debug(DEBUG_TAG, "Client activity was edited successfull");
                await clientActivity.UpdateWithServerEnd(modelManager, ActivityState.EndedReported, string.Empty).ConfigureAwait(false);
            }
            else
            {
                // Any other status is only logged. UpdateWithServerEnd is not called, so the
                // activity keeps its previous state.
                Logger.Warn(DEBUG_TAG, "Client activity was edited unsuccessfull", null);
            }

            // This is the state set by one of the branches above, or the unchanged state after an
            // unhandled status.
            return clientActivity.CurrentState;
        }
        
        /// <summary>
        /// Resource counterpart of EditClientActivity. It sends the same three times plus at most
        /// one performed task, with no notes, services, specified times or double-manned flag.
        /// </summary>
        public async Task<ActivityState> EditResourceActivity(PerformedResourceActivity resourceActivity, ModelManager modelManager)
        {
            // No lists are created here, because the only related data is the single PerformedTask
            // property.
            var requestParameter = new JsonEditResourceActivityRequest();           

            // fill time
            if (resourceActivity.EditedStartTime != null)
            {
                // Same precedence as for client activities: edited start, then recorded start,
                // then the minimum date.
                requestParameter.StartTime = DateTimeHandler.GetISO8601UTCString(resourceActivity.EditedStartTime.Value);
            }
            else if (resourceActivity.StartTime != null)
            {
                requestParameter.StartTime = DateTimeHandler.GetISO8601UTCString(resourceActivity.StartTime.Value);
            }
            else
            {
                requestParameter.StartTime = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime()); //give min value, so server will be able to detacht error
            }

            if (resourceActivity.EditedEndTime != null)
            {
                // The end time is resolved on its own, with the edited value first.
                requestParameter.EndTime = DateTimeHandler.GetISO8601UTCString(resourceActivity.EditedEndTime.Value);
            }
            else if (resourceActivity.EndTime != null)
            {
                requestParameter.EndTime = DateTimeHandler.GetISO8601UTCString(resourceActivity.EndTime.Value);
            }
            else
            {
                requestParameter.EndTime = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime()); //give min value, so server will be able to detacht error
            }

            if (resourceActivity.EditTime != null)
            {
                // EditedAt falls back directly to the minimum date when no edit time is set.
                requestParameter.EditedAt = DateTimeHandler.GetISO8601UTCString(resourceActivity.EditTime.Value);
            }
            else
            {
                requestParameter.EditedAt = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime()); //give min value, so server will be able to detacht error
            }
            //fill performed task
            var performedTask = await resourceActivity.GetResourceTask(modelManager, false).ConfigureAwait(false);
            // When the activity has no task, PerformedTask keeps its default and is serialized
            // with that value.
            if (performedTask != null)
            {
                requestParameter.PerformedTask = Mapper.MapFromModel<JsonPerformedResourceTask>(performedTask);
            }

            // request server
            var requestBody = Newtonsoft.Json.JsonConvert.SerializeObject(requestParameter);
            // The same workshift id and object id addressing as for client activities, sent to the
            // resource edit endpoint.
            System.Net.Http.HttpResponseMessage httpResponse = await this.ServerApi.PutEditResourceActivity(resourceActivity.WorkshiftId, resourceActivity.ObjectId, requestBody).ConfigureAwait(false);
            //validate result
            if (httpResponse.StatusCode == HttpStatusCode.BadRequest)
            {
                // For 400 the validation message is stored on the activity with the
                // ValidationFailure state.
                var message = await this.GetValidationFailureMessage(httpResponse).ConfigureAwait(false);
                Logger.Debug(DEBUG_TAG, string.Format("Server denied resource activity edit due to: {0}", message));
                await resourceActivity.UpdateWithServerEnd(modelManager, ActivityState.ValidationFailure, message).ConfigureAwait(false);
            }
            else if (httpResponse.StatusCode == HttpStatusCode.Conflict || httpResponse.StatusCode == HttpStatusCode.NotFound)
            {
                Logger.Warn(DEBUG_TAG, "Resource activity edit is conflicting with server, edit unsuccessfull", null);
                // 409 and 404 both mark the activity as Conflict with an empty message.
                await resourceActivity.UpdateWithServerEnd(modelManager, ActivityState.Conflict, string.Empty).ConfigureAwait(false);
            }
            else if (this.VerifyHTTPStatusCode(httpResponse.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, "Resource activity was edited successfull");
                // A status accepted by VerifyHTTPStatusCode marks the activity EndedReported.
                await resourceActivity.UpdateWithServerEnd(modelManager, ActivityState.EndedReported, string.Empty).ConfigureAwait(false);
            }
            else
            {
                // Any other status is only logged, and the activity's state is not updated.
                Logger.Warn(DEBUG_TAG, "Resource activity was edited unsuccessfull", null);
            }

            // Returns the state after the server's answer, or the previous state when the status
            // was not handled.
            return resourceActivity.CurrentState;
        }
    }
}
