/*
 * Wraps the personal-assistance timesheet API for the app. Each method builds JSON with
 * Newtonsoft, awaits one call on ServerApi and checks the status code with VerifyHTTPStatusCode
 * before reading the body. Response DTOs become model objects through Mapper. Read methods report
 * a failed status by returning an empty collection or null. Create, edit and signing calls throw
 * AssistedLivingException carrying the server's validation message on 400 Bad Request, and return
 * false, an empty string or Failed on other failures. Mobile BankID signing takes two steps: the
 * session id returned by SignTimesheetMobileBankID must be passed to SignTimesheetStatus.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using SharedCore.Authorization;
using SharedCore.Logging;
using SharedCore.Server;
using DalviDex.AssistedLiving.PersonalAssistance.Model;
using DalviDex.AssistedLiving.PersonalAssistance.Server.Objects;
using DalviDex.AssistedLiving.PersonalAssistance.Server.Request;
using DalviDex.AssistedLiving.PersonalAssistance.Server.Response;
using Xamarin.Forms;
using Newtonsoft.Json;
using SharedCore.Helpers;
using SharedCore.Settings;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Helpers;
using DalviDex.AssistedLiving.PersonalAssistance.Authorization;
using DalviDex.AssistedLiving.PersonalAssistance.Server;
using DalviDex.AssistedLiving.Server;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server
{
    /// <summary>
    /// ServerApi, used by every method below, is not declared in this class; it comes from the base
    /// connector, typed by the generic argument IPersonalAssistanceApi.
    /// </summary>
    public class ServerConnection : AbstractAssistedLivingServerConnector<IPersonalAssistanceApi>
    {
        #region Debug Information
        /// <summary>
        /// Tag passed to every Logger call in this class so its messages can be filtered together.
        /// </summary>
        private readonly String DEBUG_TAG = "ServerConnection";
        #endregion

        #region Constructor
        /// <summary>
        /// The API implementation is resolved from the Xamarin.Forms DependencyService once, at
        /// construction, and handed to the base along with the authorization and settings.
        /// </summary>
        internal ServerConnection(IPersonalAssistanceAuthorization personalAssistanceAuthorization, ISettingsManager settings) : base(personalAssistanceAuthorization,  settings, DependencyService.Get<IPersonalAssistanceApi>())
        {
        }
        #endregion

        #region Timesheets
        /// <summary>
        /// Gets the timesheets with status Awaiting, Pending, Rejected and Unsigned
        /// </summary>
        /// <param name="resourceId">Id of the Resource whom the timesheet belongs to</param>
        /// <returns>Collections containing cummarized information about each timesheet</returns>
        internal async Task<TimesheetCollection> GetTimesheetsTodo(String resourceId)
        {
            // Created before the request so that a failed status code yields an empty collection
            // rather than null.
            var timesheets = new TimesheetCollection();
            var response = await ServerApi.GetTimesheetTodo(resourceId);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                String content = await response.Content.ReadAsStringAsync();
                var parsedResponse = content.DeserializeObject<JSONTimesheetsTodoResponse>();

                // The server groups timesheets by status and the JSON items carry no status of
                // their own, so the status is assigned from the list each item came from. Groups
                // are appended in the order Awaiting, Pending, Rejected, Unsigned; for example, 2
                // awaiting and 1 rejected give three entries, the first two Awaiting and the last
                // Rejected.
                foreach (var awaiting in parsedResponse.AwaitingTimesheets)
                {
                    var timesheet = Mapper.MapToModel<JSONBaseTimesheet, Timesheet>(awaiting);
                    timesheet.Status = TimesheetStatus.Awaiting;
                    timesheets.Add(timesheet);
                }

                foreach (var pending in parsedResponse.PendingTimesheets)
                {
                    var timesheet = Mapper.MapToModel<JSONBaseTimesheet, Timesheet>(pending);
                    timesheet.Status = TimesheetStatus.Pending;
                    timesheets.Add(timesheet);
                }

                foreach (var rejected in parsedResponse.RejectedTimesheets)
                {
                    var timesheet = Mapper.MapToModel<JSONBaseTimesheet, Timesheet>(rejected);
                    timesheet.Status = TimesheetStatus.Rejected;
                    timesheets.Add(timesheet);
                }

                foreach (var unsigned in parsedResponse.UnsignedTimesheets)
                {
                    var timesheet = Mapper.MapToModel<JSONBaseTimesheet, Timesheet>(unsigned);
                    timesheet.Status = TimesheetStatus.Unsigned;
                    timesheets.Add(timesheet);
                }

            }
            return timesheets;
        }

        /// <summary>
        /// Gets the timesheets with status Signed and Cosigned
        /// </summary>
        /// <param name="resourceId">Id of the Resource whom the timesheet belongs to</param>
        /// <returns>Collections containing cummarized information about each timesheet</returns>
        internal async Task<TimesheetCollection> GetTimesheetsDone(String resourceId)
        {
            var timesheets = new TimesheetCollection();
            var response = await ServerApi.GetTimesheetDone(resourceId);

            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                String content = await response.Content.ReadAsStringAsync();
                var parsedResponse = content.DeserializeObject<JSONTimesheetsDoneResponse>();

                // Same pattern as the to-do list: Signed entries first, then Cosigned, with the
                // status taken from the source list.
                foreach (var signed in parsedResponse.SignedTimesheets)
                {
                    var timesheet = Mapper.MapToModel<JSONBaseTimesheet, Timesheet>(signed);
                    timesheet.Status = TimesheetStatus.Signed;
                    timesheets.Add(timesheet);
                }

                foreach (var cosigned in parsedResponse.CosignedTimesheets)
                {
                    var timesheet = Mapper.MapToModel<JSONBaseTimesheet, Timesheet>(cosigned);
                    timesheet.Status = TimesheetStatus.Cosigned;
                    timesheets.Add(timesheet);
                }

            }
            return timesheets;
        }

        /// <summary>
        /// Fetches one timesheet with its assistance time items; unlike the list methods, it
        /// returns null when the status check fails.
        /// </summary>
        internal async Task<Timesheet> GetTimesheet(String timesheetId)
        {
            var response = await ServerApi.GetAssistanceTimesheet(timesheetId);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                String content = await response.Content.ReadAsStringAsync();
                var parsedResponse = content.DeserializeObject<JSONTimesheet>();

                var timesheet = Mapper.MapToModel<JSONTimesheet, Timesheet>(parsedResponse);
                // A fresh collection replaces whatever the mapper left in AssistanceTimes, and it
                // is filled only from AssistanceTimesheetItems in server order.
                timesheet.AssistanceTimes = new AssistanceTimeCollection();
                foreach (var jsonAssistanceTime in parsedResponse.AssistanceTimesheetItems)
                {
                    timesheet.AssistanceTimes.Add(Mapper.MapToModel<JSONAssistanceTime, AssistanceTime>(jsonAssistanceTime));
                }

                return timesheet;
            }
            else
                return null;
        }

        /// <summary>
        /// Only the status code is used; unlike create and edit, a 400 here returns false instead
        /// of throwing.
        /// </summary>
        internal async Task<bool> DeleteTimesheet(String timesheetId)
        {
            var response = await ServerApi.DeleteAssistanceTimesheet(timesheetId);
            if (VerifyHTTPStatusCode(response.StatusCode))
                return true;
            else
                return false;
        }
        #endregion

        #region Assistance Times
        /// <summary>
        /// Returns the assistance time entries for one resource, client, year and month. An
        /// unsuccessful status gives an empty collection, not null.
        /// </summary>
        internal async Task<AssistanceTimeCollection> GetAssistanceTimesheetsItems(String resourceId, String clientId, Int32 year, Int32 month)
        {
            var times = new AssistanceTimeCollection();
            var response = await ServerApi.GetAssistanceTimesheetsItems(resourceId, clientId, year, month);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                String content = await response.Content.ReadAsStringAsync();
                var parsedResponse = content.DeserializeObject<JSONTimesheetsItemsResponse>();
                foreach (var JSONTime in parsedResponse.AssistanceTimesheetItems)
                {
                    times.Add(Mapper.MapToModel<JSONAssistanceTime, AssistanceTime>(JSONTime));
                }
            }
            return times;
        }

        /// <summary>
        /// The request takes the resource id from the argument, and the client, year, month and
        /// items from the model. The model's ObjectId is passed to the API call separately, not
        /// inside the JSON body.
        /// </summary>
        internal async Task<Boolean> CreateTimesheet(String resourceId, Timesheet timesheetToSave)
        {
            var timesheetRequest = new JSONCreateTimesheetRequest()
            {
                ResourceId = resourceId,
                ClientId = timesheetToSave.ClientId,
                Year = timesheetToSave.Year,
                Month = timesheetToSave.Month,
                AssistanceTimesheetItems = new List<JSONAssistanceTime>()
            };

            foreach (var time in timesheetToSave.AssistanceTimes)
            {
                // Each model entry is converted back to its JSON form one by one, so the order of
                // AssistanceTimes is kept in the request.
                timesheetRequest.AssistanceTimesheetItems.Add(Mapper.MapFromModel<JSONAssistanceTime>(time));
            }

            var content = JsonConvert.SerializeObject(timesheetRequest);

            var response = await ServerApi.CreateAssistanceTimesheet(timesheetToSave.ObjectId, content);

            // Bad Request is tested before the general status check so that server validation
            // errors reach the caller as an exception with the server's message. Any other failing
            // status only returns false.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                var message = await this.GetValidationFailureMessage(response);
                Logger.Debug(DEBUG_TAG, $"Server denied Create Timesheet due to: {message}");
                throw new AssistedLivingException(AssistedLivingErrorCode.InvalidServerResponse, message);
            }
            else if (VerifyHTTPStatusCode(response.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, "Timesheet was Created successfull");
                return true;
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Timesheet was Created unsuccessfull");
                return false;
            }
        }

        /// <summary>
        /// Only the item list is sent; client, year and month are not part of the edit request, and
        /// the timesheet is identified by its ObjectId alone.
        /// </summary>
        internal async Task<Boolean> EditTimesheet(Timesheet timesheetToSave)
        {
            var timesheetRequest = new JSONEditTimesheetRequest()
            {
                AssistanceTimesheetItems = new List<JSONAssistanceTime>()
            };

            foreach (var time in timesheetToSave.AssistanceTimes)
            {
                timesheetRequest.AssistanceTimesheetItems.Add(Mapper.MapFromModel<JSONAssistanceTime>(time));
            }

            var content = JsonConvert.SerializeObject(timesheetRequest);

            var response = await ServerApi.EditAssistanceTimesheet(timesheetToSave.ObjectId, content);

            // Same outcome mapping as CreateTimesheet: 400 throws with the validation message,
            // success returns true, any other status returns false.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                var message = await this.GetValidationFailureMessage(response);
                Logger.Debug(DEBUG_TAG, $"Server denied Edit Timesheet due to: {message}");
                throw new AssistedLivingException(AssistedLivingErrorCode.InvalidServerResponse, message);
            }
            else if (VerifyHTTPStatusCode(response.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, "Timesheet was edited successfull");
                return true;
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Timesheet was edited unsuccessfull");
                return false;
            }
        }
        #endregion

        #region Signing
        /// <summary>
        /// Basic signing sends just the resource id in the body; the timesheet is addressed by its
        /// object id.
        /// </summary>
        internal async Task<Boolean> SignTimesheetBasic(String resourceId, String timesheetObjectId)
        {
            var request = new JSONTimesheetSignRequest
            {
                ResourceId = resourceId
            };
            String content = JsonConvert.SerializeObject(request);

            var response = await ServerApi.SignAssistanceTimesheetBasic(timesheetObjectId, content);
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                var message = await this.GetValidationFailureMessage(response);
                Logger.Debug(DEBUG_TAG, $"Server denied Signing Timesheet due to: {message}");
                throw new AssistedLivingException(AssistedLivingErrorCode.InvalidServerResponse, message);
            }
            else if (VerifyHTTPStatusCode(response.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, "Timesheet was signed (Basic) successfull");
                return true;
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Timesheet was Signed (Basic) unsuccessfull");
            }
            // Reached only when the status is neither 400 nor accepted by VerifyHTTPStatusCode.
            return false;
        }

        /// <summary>
        /// Starts a Mobile BankID signing and returns the session id the server issues;
        /// String.Empty means a non-400 failure. The signing result is not known here, so the
        /// caller must follow up with SignTimesheetStatus using the returned id.
        /// </summary>
        internal async Task<String> SignTimesheetMobileBankID(String resourceId, String timesheetObjectId)
        {
            var request = new JSONTimesheetSignRequest
            {
                ResourceId = resourceId
            };
            String content = JsonConvert.SerializeObject(request);

            var response = await ServerApi.SignAssistanceTimesheetMobiltBankId(timesheetObjectId, content);
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                var message = await this.GetValidationFailureMessage(response);
                Logger.Debug(DEBUG_TAG, $"Server denied Signing Timesheet due to: {message}");
                throw new AssistedLivingException(AssistedLivingErrorCode.InvalidServerResponse, message);
            }
            else if (VerifyHTTPStatusCode(response.StatusCode))
            {
                String jsonResponse = await response.Content.ReadAsStringAsync();
                var parsedResponse = jsonResponse.DeserializeObject<JSONTimesheetSignResponse>();

                // The session id is masked with MaskWithStars before it is logged.
                Logger.Debug(DEBUG_TAG, $"Timesheet was signed (MobileBankID SessionID: {parsedResponse.SessionId.MaskWithStars()}) successfull.");
                return parsedResponse.SessionId;
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Timesheet was Signed (MobileBankID) unsuccessfull");
            }
            return String.Empty;
        }

        /// <summary>
        /// Asks the server for the state of a signing session started by SignTimesheetMobileBankID,
        /// sending the resource id and session id in the body.
        /// </summary>
        internal async Task<TimesheetSignStatus> SignTimesheetStatus(String resourceId, String timesheetObjectId, String signingSessionID)
        {
            var request = new JSONTimesheetSignStatusRequest
            {
                ResourceId = resourceId,
                SessionId = signingSessionID
            };
            String content = JsonConvert.SerializeObject(request);

            var response = await ServerApi.SignAssistanceTimesheetStatus(timesheetObjectId, content);
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                var message = await this.GetValidationFailureMessage(response);
                Logger.Debug(DEBUG_TAG, $"Server denied Signing Status check for Timesheet {timesheetObjectId} due to: {message}");
                throw new AssistedLivingException(AssistedLivingErrorCode.InvalidServerResponse, message);
            }
            else if (VerifyHTTPStatusCode(response.StatusCode))
            {
                String jsonResponse = await response.Content.ReadAsStringAsync();
                var parsedResponse = jsonResponse.DeserializeObject<JSONTimesheetSignStatusResponse>();

                Logger.Debug(DEBUG_TAG, $"Timesheet {timesheetObjectId} signing status is: {parsedResponse.SigningStatus}.");
                // The status value is returned exactly as the server reported it.
                return parsedResponse.SigningStatus;
            }
            else
            {
                Logger.Warn(DEBUG_TAG, $"Failed to get Timesheet Signing status for Timesheet {timesheetObjectId}");
            }
            // A failed HTTP call is reported as TimesheetSignStatus.Failed, the same value the
            // server may report for a failed signing, so callers cannot tell the two apart from
            // the return value.
            return TimesheetSignStatus.Failed;
        }
        #endregion

    }
}
