/*
 * Wraps the assisted-living server API: each method turns its arguments into a request object,
 * serializes it with JsonConvert, awaits one call on ServerApi (the IAssistedLivingApi resolved
 * through DependencyService in the constructor) and hands the status code to VerifyHTTPStatusCode
 * before reading any body. Accepted bodies are deserialized into the Response types with
 * JsonConvert or JsonHelper. Rejected calls end in one of four ways depending on the method: null,
 * a freshly built empty response object, false, or, for a 400 on write calls, an
 * AssistedLivingException carrying the server's validation message. DeviceId and settingsManager
 * come from the base class and supply device identity.
 */
using Newtonsoft.Json;
using SharedCore.Logging;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Server.Request;
using DalviDex.AssistedLiving.Server.Response;
using SharedCore.Settings;
using SharedCore.Exceptions;
using DalviDex.AssistedLiving.Model;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.Server.Objects;

namespace DalviDex.AssistedLiving.Server
{
    public class ServerConnection : AbstractAssistedLivingServerConnector<IAssistedLivingApi>
    {
        private readonly string DEBUG_TAG = "ServerConnection";
        /// <summary>
        /// Login, SITHS, YubiKey and SAML attempts log under PROFILE_TAG, while password change,
        /// registration, message and report calls log under DEBUG_TAG.
        /// </summary>
        private readonly string PROFILE_TAG = "PROFILING";
        /// <summary>
        /// Constructor for the ServerConnection.
        /// </summary>
        /// <param name="settings">The Settings manager interface for the application
        /// in order to fetch the tokens.</param>
        internal ServerConnection(IAssistedLivingAuthorization assistedLivingAuthorization, ISettingsManager settings) 
            : base(assistedLivingAuthorization, settings, DependencyService.Get<IAssistedLivingApi>())
        {
        }

        #region Login

        /// <summary>
        /// Returns the deserialized body when VerifyHTTPStatusCode accepts the status and null
        /// otherwise, so callers must null-check before reading SessionToken, MustChangePassword or
        /// DataEncryptionKey. The credentials travel only inside the JSON body built from
        /// JSONLoginRequest.
        /// </summary>
        internal async Task<JSONLoginResponse> Login(string user, string password)
        {
            JSONLoginRequest loginRequest = new JSONLoginRequest
            {
                LoginName = user,
                Password = password
            };

            JSONLoginResponse loginResponse = null;
            Logger.Debug(PROFILE_TAG, "Attempting login to server");

            // Serialize our string into JSON, instead of writing the
            // request in C#, so that it will be the same format
            // per request.
            string jsonText = JsonConvert.SerializeObject(loginRequest);
            HttpResponseMessage apiResponse = await ServerApi.PostLogin(jsonText);

            if (VerifyHTTPStatusCode(apiResponse.StatusCode))
            {
                string responseString = await apiResponse.Content.ReadAsStringAsync();
                loginResponse = JsonConvert.DeserializeObject<JSONLoginResponse>(responseString);
            }

            return loginResponse;
        }

        /// <summary>
        /// Sends no body and reads none; the result is true exactly when VerifyHTTPStatusCode
        /// accepts the status.
        /// </summary>
        internal async Task<bool> Logout()
        {
            HttpResponseMessage apiResponse = await ServerApi.PostLogout();

            if (VerifyHTTPStatusCode(apiResponse.StatusCode))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// isSoft never enters the JSON body; it is only logged and passed to PostSithsBeginSession
        /// as a separate argument. On a rejected status the caller gets the empty
        /// JSONSithsBeginSessionResponse created up front, not null as Login gives.
        /// </summary>
        internal async Task<JSONSithsBeginSessionResponse> SithsBeginSession(string callbackUrl, bool isSoft)
        {
            JSONSithsBeginSessionRequest beginRequest = new JSONSithsBeginSessionRequest
            {
                CallbackUrl = callbackUrl,
            };
            JSONSithsBeginSessionResponse myRsp = new JSONSithsBeginSessionResponse();
            Logger.Debug(PROFILE_TAG, "Attempting Siths (soft = " + isSoft.ToString() + ") begin session to server");

            // Serialize our string into JSON, instead of writing the
            // request in C#, so that it will be the same format
            // per request.
            string jsonText = JsonConvert.SerializeObject(beginRequest);
            HttpResponseMessage apiResponse = await ServerApi.PostSithsBeginSession(jsonText, isSoft);

            if (VerifyHTTPStatusCode(apiResponse.StatusCode))
            {
                string responseString = await apiResponse.Content.ReadAsStringAsync();
                myRsp = JsonHelper.DeserializeObject<JSONSithsBeginSessionResponse>(responseString);
            }

            return myRsp;
        }

        /// <summary>
        /// Unlike Login, a rejected status returns a new, empty JSONSithsLoginResponse rather than
        /// null, and an accepted reply is additionally checked for a resource id before it is
        /// returned.
        /// </summary>
        internal async Task<JSONSithsLoginResponse> SithsLogin(string sessionId, bool isSoft)
        {
            JSONSithsLoginRequest loginRequest = new JSONSithsLoginRequest
            {
                SessionId = sessionId
            };
            JSONSithsLoginResponse response = new JSONSithsLoginResponse();

            Logger.Debug(PROFILE_TAG, "Attempting Siths (soft = " + isSoft.ToString() + ") to server");

            // Serialize our string into JSON, instead of writing the
            // request in C#, so that it will be the same format
            // per request.
            string jsonText = JsonConvert.SerializeObject(loginRequest);
            HttpResponseMessage apiResponse = await ServerApi.PostSithsLogin(jsonText, isSoft);

            if (VerifyHTTPStatusCode(apiResponse.StatusCode))
            {
                string responseString = await apiResponse.Content.ReadAsStringAsync();
                response = JsonHelper.DeserializeObject<JSONSithsLoginResponse>(responseString);

                Logger.Debug(PROFILE_TAG, "Received resource id: " + response.ResourceId);
                // An accepted reply whose ResourceId is null, empty or only whitespace (for
                // example "  ") counts as a failed login and is raised as a SharedCoreException
                // with RESOURCE__LOGIN_FAILURE instead of being returned.
                if (string.IsNullOrWhiteSpace(response.ResourceId))
                {
                    throw new SharedCoreException(SharedCoreErrorCode.RESOURCE__LOGIN_FAILURE, "Missing resource ID in server Login response");
                }

            }

            return response;
        }

        /// <summary>
        /// Same flow and result type as Login, with the YubiKey one-time password added to the
        /// request body next to name and password; a rejected status returns null.
        /// </summary>
        internal async Task<JSONLoginResponse> YubiKeyLogin(string user, string password, string yubicoOTP)
        {
            JSONYubiKeyLoginRequest loginRequest = new JSONYubiKeyLoginRequest
            {
                YubicoOTP = yubicoOTP,
                LoginName = user,
                Password = password
            };

            JSONLoginResponse loginResponse = null;
            Logger.Debug(PROFILE_TAG, "Attempting login to server");

            // Serialize our string into JSON, instead of writing the
            // request in C#, so that it will be the same format
            // per request.
            string jsonText = JsonConvert.SerializeObject(loginRequest);
            HttpResponseMessage apiResponse = await ServerApi.PostYubiKeyLogin(jsonText);

            if (VerifyHTTPStatusCode(apiResponse.StatusCode))
            {
                string responseString = await apiResponse.Content.ReadAsStringAsync();
                loginResponse = JsonConvert.DeserializeObject<JSONLoginResponse>(responseString);
            }

            return loginResponse;
        }

        /// <summary>
        /// Posts the SAML token and returns the deserialized body when the status is accepted, or
        /// the empty default object otherwise; unlike SithsLogin, no resource id check is made on
        /// the reply.
        /// </summary>
        internal async Task<JSONSamlLoginResponse> SamlLogin(string samlToken)
        {
            JSONSamlLoginRequest samlRequest = new JSONSamlLoginRequest
            {
                SamlToken = samlToken
            };
            JSONSamlLoginResponse response = new JSONSamlLoginResponse();

            Logger.Debug(PROFILE_TAG, "Attempting SAML to server");

            // Serialize our string into JSON, instead of writing the
            // request in C#, so that it will be the same format
            // per request.
            string jsonText = JsonConvert.SerializeObject(samlRequest);
            HttpResponseMessage apiResponse = await ServerApi.PostSamlLogin(jsonText);

            if (VerifyHTTPStatusCode(apiResponse.StatusCode))
            {
                string responseString = await apiResponse.Content.ReadAsStringAsync();
                response = JsonHelper.DeserializeObject<JSONSamlLoginResponse>(responseString);

            }

            return response;
        }
        /// <summary>
        /// Has three outcomes: a 400 throws AssistedLivingException with the server's validation
        /// text, a status VerifyHTTPStatusCode accepts returns true, and anything else is logged
        /// and returns false. Both password fields go in the body, while resourceId selects the
        /// user as a separate API argument.
        /// </summary>
        internal async Task<bool> ChangeUserPassword(string resourceId, string newPassword, string confirmedPassword)
        {
            JSONChangePasswordRequest requestObject = new JSONChangePasswordRequest
            {
                NewPassword = newPassword,
                ConfirmedNewPassword = confirmedPassword
            };

            string jsonText = JsonConvert.SerializeObject(requestObject);

            Logger.Info(DEBUG_TAG, $"Changing password for User: {resourceId}");

            HttpResponseMessage jsonResponse = await ServerApi.PostChangeUserPassword(resourceId, jsonText);

            // BadRequest is tested before the general status check so that a validation rejection
            // becomes an exception with the server's reason instead of reaching the plain
            // true/false branches below.
            if (jsonResponse.StatusCode == HttpStatusCode.BadRequest)
            {
                string errorMessage = await GetValidationFailureMessage(jsonResponse);
                Logger.Warn(DEBUG_TAG, $"Server denied changing password due to: {errorMessage}");
                throw new AssistedLivingException(AssistedLivingErrorCode.ValidationFailureException, errorMessage);
            }
            else if (VerifyHTTPStatusCode(jsonResponse.StatusCode))
            {

                Logger.Info(DEBUG_TAG, "Password was changed successfull");
                return true;
            }
            else
            {

                Logger.Warn(DEBUG_TAG, "Failed to change password");
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Packs the device details into one registration request; returns the deserialized
        /// JSONDeviceRegistrationResponse (device id, app token and encryption flag) when the
        /// status is accepted, or null with the status code logged when it is not.
        /// </summary>
        internal async Task<JSONDeviceRegistrationResponse> RegisterDevice(string identifier, string deviceName, string phoneNumer, string appVersion, string bluetoothAddress, string externalId)
        {
            JSONDeviceRegistrationRequest registerRequest = new JSONDeviceRegistrationRequest
            {
                AppVersion = appVersion,
                BluetoothAddress = bluetoothAddress,
                DeviceName = deviceName,
                Identifier = identifier,
                PhoneNumber = phoneNumer,
                ExternalId = externalId
            };

            string jsonText = JsonConvert.SerializeObject(registerRequest);

            HttpResponseMessage apiResponse = await ServerApi.Register(jsonText);

            if (VerifyHTTPStatusCode(apiResponse.StatusCode))
            {
                Logger.Debug(DEBUG_TAG, "Register aginst Care backend was successfull");

                string responseText = await apiResponse.Content.ReadAsStringAsync();
                JSONDeviceRegistrationResponse response = JsonConvert.DeserializeObject<JSONDeviceRegistrationResponse>(responseText);

                return response;
            }
            else
            {
                Logger.Warn(DEBUG_TAG, $"Register aginst Care backend was unsuccessfull, HttpError: {apiResponse.StatusCode}");
                return null;
            }
        }

        /// <summary>
        /// Reports this device's push channel token to the server and returns true when the status
        /// is accepted; an unsupported platform throws before any request is sent.
        /// </summary>
        internal async Task<bool> RegisterForNotifications(string deviceToken)
        {
            // DeviceId is parsed with Convert.ToInt32, so a stored "42" becomes 42, a null string
            // becomes 0, and non-numeric text throws FormatException before the platform switch
            // runs.
            JsonRegisterForNotificationsRequest request = new JsonRegisterForNotificationsRequest
            {
                DeviceId = Convert.ToInt32(DeviceId),
            };

            // Maps the Xamarin runtime platform to the server's Platform value; macOS and iOS
            // share Platform.Apple, and any other platform name throws
            // PlatformNotSupportedException.
            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                case Xamarin.Forms.Device.Android:
                    request.Platform = Platform.Android;
                    break;
                case Xamarin.Forms.Device.macOS:
                case Xamarin.Forms.Device.iOS:
                    request.Platform = Platform.Apple;
                    break;
                case Xamarin.Forms.Device.UWP:
                    request.Platform = Platform.UWP;
                    break;
                default:
                    throw new PlatformNotSupportedException();
            }

            request.PushChannel = deviceToken;
            // The registration identifier is the application id read from the shared core
            // settings, separate from the numeric device id set above.
            request.RegistrationIdentifier = settingsManager.GetCoreSetting<string>(SharedSettingTypes.ApplicationId);

            string jsonText = JsonConvert.SerializeObject(request);

            HttpResponseMessage response = await ServerApi.RegisterForNotifications(jsonText);

            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Looked up by the identifier the caller passes rather than by DeviceId; a rejected status
        /// returns null, not an empty object.
        /// </summary>
        internal async Task<JSONUnregisteredSettingsResponse> GetUnregisteredSettings(string identifier)
        {
            HttpResponseMessage response = await ServerApi.GetUnregisteredSettings(identifier);

            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string jsonText = await response.Content.ReadAsStringAsync();
                JSONUnregisteredSettingsResponse deviceResponse = JsonConvert.DeserializeObject<JSONUnregisteredSettingsResponse>(jsonText);
                return deviceResponse;
            }

            return null;
        }

        /// <summary>
        /// Keyed by the stored DeviceId; the body goes through JsonHelper, and a rejected status
        /// returns null rather than an empty settings object.
        /// </summary>
        internal async Task<JSONSettingsResponse> GetAppSettings()
        {
            HttpResponseMessage response = await ServerApi.getAppSettings(DeviceId);

            if (VerifyHTTPStatusCode(response.StatusCode)) 
            {
                string jsonText = await response.Content.ReadAsStringAsync();
                return JsonHelper.DeserializeObject<JSONSettingsResponse>(jsonText);
            }

            return null;
        }

        /// <summary>
        /// The fetch methods from here on share one pattern: an empty response object is created
        /// first and replaced only when the status is accepted, so a rejected call returns an
        /// empty-looking result rather than null.
        /// </summary>
        internal async Task<OrganizationsResponse> GetOrganizations()
        {
            OrganizationsResponse orgRsp = new OrganizationsResponse();
            HttpResponseMessage response = await ServerApi.GetOrganizations(DeviceId);

            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string jsonText = await response.Content.ReadAsStringAsync();
                orgRsp = JsonHelper.DeserializeObject<OrganizationsResponse>(jsonText);
            }

            return orgRsp;
        }

        /// <summary>
        /// The organizations list is handed to ServerApi.GetClients as given; on rejection the
        /// result is a ClientsResponse whose Clients list is empty.
        /// </summary>
        internal async Task<ClientsResponse> GetClients(List<string> organizations)
        {
            ClientsResponse clRsp = new ClientsResponse();
            HttpResponseMessage response = await ServerApi.GetClients(organizations);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string jsonText = await response.Content.ReadAsStringAsync();
                clRsp = JsonHelper.DeserializeObject<ClientsResponse>(jsonText);
            }

            return clRsp;
        }

        /// <summary>
        /// Same shape as GetClients, returning resources for the given organizations, or the new
        /// ResourcesResponse built up front when the status is rejected.
        /// </summary>
        internal async Task<ResourcesResponse> GetResources(List<string> organizations)
        {
            ResourcesResponse myRsp = new ResourcesResponse();
            HttpResponseMessage response = await ServerApi.GetResources(organizations);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string jsonText = await response.Content.ReadAsStringAsync();
                myRsp = JsonHelper.DeserializeObject<ResourcesResponse>(jsonText);
            }

            return myRsp;
        }

        /// <summary>
        /// Groups for the given organizations; on rejection the new GroupsResponse with its empty
        /// Groups list is returned.
        /// </summary>
        internal async Task<GroupsResponse> GetGroups(List<string> organizations)
        {
            GroupsResponse myRsp = new GroupsResponse();
            HttpResponseMessage response = await ServerApi.GetGroups(organizations);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string jsonText = await response.Content.ReadAsStringAsync();
                myRsp = JsonHelper.DeserializeObject<GroupsResponse>(jsonText);
            }

            return myRsp;
        }

        /// <summary>
        /// Takes no organization filter; a rejected status returns an empty Permissions list.
        /// </summary>
        internal async Task<JSONPermissionsResponse> GetPermissions()
        {
            JSONPermissionsResponse myRsp = new JSONPermissionsResponse();
            HttpResponseMessage response = await ServerApi.GetPermissions();
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string jsonText = await response.Content.ReadAsStringAsync();
                myRsp = JsonHelper.DeserializeObject<JSONPermissionsResponse>(jsonText);
            }

            return myRsp;
        }

        /// <summary>
        /// Also unfiltered; a rejected status returns an empty RoleTypes list.
        /// </summary>
        internal async Task<JSONRoleTypesResponse> GetRoleTypes()
        {
            JSONRoleTypesResponse myRsp = new JSONRoleTypesResponse();
            HttpResponseMessage response = await ServerApi.GetRoleTypes();
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string jsonText = await response.Content.ReadAsStringAsync();
                myRsp = JsonHelper.DeserializeObject<JSONRoleTypesResponse>(jsonText);
            }

            return myRsp;
        }

        /// <summary>
        /// messageId goes to the API call and the reading resourceId into the JSON body. A 400
        /// throws AssistedLivingException with the server's validation text, an accepted status
        /// returns true, and any other status returns false.
        /// </summary>
        internal async Task<bool> ClientMessageMarkAsRead(string messageId, string resourceId)
        {
            JsonClientMessageReadBy requestObject = new JsonClientMessageReadBy
            {
                ResourceId = resourceId
            };

            string jsonText = JsonConvert.SerializeObject(requestObject);

            HttpResponseMessage jsonResponse = await ServerApi.MarkClientMessageRead(messageId, jsonText);

            if (jsonResponse.StatusCode == HttpStatusCode.BadRequest)
            {
                string errorMessage = await GetValidationFailureMessage(jsonResponse);
                Logger.Warn(DEBUG_TAG, $"Server denied marking client message read due to: {errorMessage}");
                throw new AssistedLivingException(AssistedLivingErrorCode.ValidationFailureException, errorMessage);
            }
            else if (VerifyHTTPStatusCode(jsonResponse.StatusCode))
            {
                Logger.Info(DEBUG_TAG, "ClientMessage marked as read");
                return true;
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Failed to marked as read");
                return false;
            }
        }

        /// <summary>
        /// Messages across the given organizations; a rejected status yields an empty
        /// ClientMessages list.
        /// </summary>
        internal async Task<JsonClientMessagessResponse> GetClientMessages(List<string> organizations)
        {
            JsonClientMessagessResponse jsonResponse = new JsonClientMessagessResponse();

            HttpResponseMessage response = await ServerApi.GetClientMessages(organizations);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string jsonText = await response.Content.ReadAsStringAsync();
                jsonResponse = JsonHelper.DeserializeObject<JsonClientMessagessResponse>(jsonText);
            }

            return jsonResponse;
        }

        /// <summary>
        /// Overload for a single client that calls GetClientMessagesForClient instead; failure
        /// handling matches the organization overload.
        /// </summary>
        internal async Task<JsonClientMessagessResponse> GetClientMessages(string clientId)
        {
            JsonClientMessagessResponse jsonResponse = new JsonClientMessagessResponse();

            HttpResponseMessage response = await ServerApi.GetClientMessagesForClient(clientId);
            if (VerifyHTTPStatusCode(response.StatusCode))
            {
                string jsonText = await response.Content.ReadAsStringAsync();
                jsonResponse = JsonHelper.DeserializeObject<JsonClientMessagessResponse>(jsonText);
            }

            return jsonResponse;
        }

        /// <summary>
        /// Builds the body from the model's author, client, text and WrittenAt, the last turned
        /// into an ISO 8601 UTC string by DateTimeHandler; the model's ObjectId is passed to the
        /// API call apart from the body. Outcomes match ChangeUserPassword: a 400 throws, an
        /// accepted status returns true, other statuses return false.
        /// </summary>
        internal async Task<bool> CreateClientMessage(ClientMessage clientMessage)
        {
            JsonCreateClientMessageRequest requestObject = new JsonCreateClientMessageRequest
            {
                ResourceId = clientMessage.WrittenByResourceId,
                ClientId = clientMessage.ClientId,
                WrittenAt = DateTimeHandler.GetISO8601UTCString(clientMessage.WrittenAt),
                Text = clientMessage.Message
            };

            string jsonText = JsonConvert.SerializeObject(requestObject);

            HttpResponseMessage jsonResponse = await ServerApi.CreateClientMessage(clientMessage.ObjectId, jsonText);

            if (jsonResponse.StatusCode == HttpStatusCode.BadRequest)
            {
                string errorMessage = await GetValidationFailureMessage(jsonResponse);
                Logger.Debug(DEBUG_TAG, $"Server denied Create ClientMessage due to: {errorMessage}");
                throw new AssistedLivingException(AssistedLivingErrorCode.ValidationFailureException, errorMessage);
            }
            else if (VerifyHTTPStatusCode(jsonResponse.StatusCode))
            {

                Logger.Debug(DEBUG_TAG, "ClientMessage was Created successfull");
                return true;
            }
            else
            {

                Logger.Warn(DEBUG_TAG, "ClientMessage was Created unsuccessfull");
                return false;
            }
        }

        /// <summary>
        /// Sends only the message id; the result is true exactly when VerifyHTTPStatusCode accepts
        /// the status.
        /// </summary>
        internal async Task<bool> DeleteClientMessage(string messageId)
        {
            HttpResponseMessage jsonResponse = await ServerApi.DeleteClientMessage(messageId);

            if (VerifyHTTPStatusCode(jsonResponse.StatusCode))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Dispatches on the report's runtime type: each known type is mapped with
        /// Mapper.MapFromModel to its own request class and posted to its own endpoint, then one
        /// shared status check turns the result into true or false. The first matching branch wins.
        /// </summary>
        internal async Task<bool> SubmitReport(Report report)
        {
            HttpResponseMessage response;
            HttpStatusCode resonseStatus;

            if (report is ResourceLoggedInOfflineReport resourceLoggedInOfflineReport)
            {
                JSONResourceLoggedInOfflineReportRequest jsonReport = Mapper.MapFromModel<JSONResourceLoggedInOfflineReportRequest>(resourceLoggedInOfflineReport);
                response = await ServerApi.ReportResourceLoggedInOffline(JsonConvert.SerializeObject(jsonReport));
                resonseStatus = response.StatusCode;
            }
            else if (report is ResourceLoggedOutOfflineReport resourceLoggedOutOfflineReport)
            {
                JSONResourceLoggedOutOfflineReportRequest jsonReport = Mapper.MapFromModel<JSONResourceLoggedOutOfflineReportRequest>(resourceLoggedOutOfflineReport);
                response = await ServerApi.ReportResourceLoggedOutOffline(JsonConvert.SerializeObject(jsonReport));
                resonseStatus = response.StatusCode;
            }
            else if (report is AppVersionReport appVersionReport)
            {
                JSONMobilePhonesVersionRequest jsonReport = Mapper.MapFromModel<JSONMobilePhonesVersionRequest>(appVersionReport);
                response = await ServerApi.putAppReportUpdated(JsonConvert.SerializeObject(jsonReport));
                resonseStatus = response.StatusCode;
            }
            else if (report is ClientInformaionViewedReport clientInformaionViewedReport)
            {
                // Viewed-client reports are sent inside a Logs list, which here always holds
                // exactly one JsonLog mapped from the report.
                JsonClientInformaionViewedReport jsonReport = new JsonClientInformaionViewedReport
                {
                    Logs = new List<JsonLog>
                    {
                        Mapper.MapFromModel<JsonLog>(clientInformaionViewedReport)
                    }
                };

                response = await ServerApi.ReportClientInformationViewed(JsonConvert.SerializeObject(jsonReport));
                resonseStatus = response.StatusCode;
            }
            else
            {
                // A report type no branch knows throws NotSupportedException naming the type,
                // before any request is sent.
                throw new NotSupportedException(report.GetType() + " rapporttypen hanteras inte");
            }

            // resonseStatus is assigned in every branch that does not throw, which lets this
            // single check cover all four report kinds.
            if (VerifyHTTPStatusCode(resonseStatus))
            {
                Logger.Debug(DEBUG_TAG, "SubmitReport was successfull");
                return true;
            }
            else
            {
                Logger.Debug(DEBUG_TAG, "SubmitReport was unsuccessfull --------------");
                return false;
            }
        }
    }
}
