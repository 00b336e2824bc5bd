/*
 * Turns each backend operation into exactly one HTTP request and hands back the task from
 * restClient.DoRequest without awaiting it or reading the response. Every call passes the same
 * five arguments in the same order: the full URL, the HTTP verb, the JSON body text, a query
 * string and the headers. The body is empty for GETs, DELETE and logout, and the query string is
 * empty unless the call filters its results. Ids for devices, phones, messages and resources go
 * into the path through string.Format. The organization-filtered lists get their query string from
 * GetOrganizationParameters instead.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace DalviDex.AssistedLiving.Server
{
    /// <summary>
    /// Every call sends the same headers from GetHeaders and builds its address on baseUrl
    /// (the server URL followed by "/AssistedLiving/V1"), both from AbstractAssistedLivingApi.
    /// Request bodies are sent as given; callers read the raw HttpResponseMessage.
    /// </summary>
    public class AssistedLivingApi : AbstractAssistedLivingApi, IAssistedLivingApi
    {
        /// <summary>
        /// ServerConnection gets its IAssistedLivingApi from DependencyService.Get, which creates
        /// implementations through a parameterless constructor. All request state therefore lives
        /// in the base class.
        /// </summary>
        public AssistedLivingApi() { }

        protected override string DEBUG_TAG { get { return "AssistedLivingApi"; } }

        #region Registration and settings

        public Task<HttpResponseMessage> Register(string jsonRequest)
        {
            // This POST has no device id in its path. The device id that the later
            // MobilePhones/{id} calls need comes back in this call's response, so registration has
            // to come first.
            return restClient.DoRequest(string.Format("{0}/MobilePhones/Register", baseUrl), HttpMethod.Post, jsonRequest, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> GetUnregisteredSettings(string identifier)
        {
            // The query string is built by hand and goes in DoRequest's fourth argument, not in
            // the URL. For example, identifier "abc" gives "?identifier=abc", and the identifier
            // is inserted as given.
            string param = string.Format("?identifier={0}", identifier);

            return restClient.DoRequest(string.Format("{0}/MobilePhones/UnregisteredSettings", baseUrl), HttpMethod.Get, string.Empty, param, GetHeaders());
        }

        public Task<HttpResponseMessage> getAppSettings(string deviceId)
        {
            // ServerConnection passes its stored DeviceId here. The settings are read for the
            // registered phone named in the path.
            return restClient.DoRequest(string.Format("{0}/MobilePhones/{1}/Settings", baseUrl, deviceId), HttpMethod.Get, string.Empty, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> GetOrganizations(string deviceId)
        {
            return restClient.DoRequest(string.Format("{0}/MobilePhones/{1}/Organizations", baseUrl, deviceId), HttpMethod.Get, string.Empty, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> ReportMobilePhonesVersion(string phoneId, string jsonReq)
        {
            // Uses PUT to the phone's own Version path. The Reports/AppVersion call further down
            // also uses PUT, but it carries no phone id in its path.
            return restClient.DoRequest(string.Format("{0}/MobilePhones/{1}/Version", baseUrl, phoneId), HttpMethod.Put, jsonReq, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> RegisterForNotifications(string jsonRequest)
        {
            return restClient.DoRequest(string.Format("{0}/Notifications/Register", baseUrl), HttpMethod.Post, jsonRequest, string.Empty, GetHeaders());
        }

        #endregion

        #region Cached data

        public Task<HttpResponseMessage> GetClients(List<string> organizationsIds)
        {
            // Clients, Resources, Groups and ClientMessages all share GetOrganizationParameters
            // for their filter. A change to that helper changes all four requests together.
            return restClient.DoRequest(string.Format("{0}/Clients", baseUrl), HttpMethod.Get, string.Empty, GetOrganizationParameters(organizationsIds), GetHeaders());
        }

        public Task<HttpResponseMessage> GetResources(List<string> organizationsIds)
        {
            return restClient.DoRequest(string.Format("{0}/Resources", baseUrl), HttpMethod.Get, string.Empty, GetOrganizationParameters(organizationsIds), GetHeaders());
        }

        public Task<HttpResponseMessage> GetGroups(List<string> organizationsIds)
        {
            return restClient.DoRequest(string.Format("{0}/Groups", baseUrl), HttpMethod.Get, string.Empty, GetOrganizationParameters(organizationsIds), GetHeaders());
        }

        public Task<HttpResponseMessage> GetPermissions()
        {
            // Permissions and RoleTypes take no filter, so each is fetched whole with an empty
            // query string.
            return restClient.DoRequest(string.Format("{0}/Permissions", baseUrl), HttpMethod.Get, string.Empty, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> GetRoleTypes()
        {
            return restClient.DoRequest(string.Format("{0}/RoleTypes", baseUrl), HttpMethod.Get, string.Empty, string.Empty, GetHeaders());
        }

        #endregion

        #region Client messages

        public Task<HttpResponseMessage> GetClientMessages(List<string> organizationsIds)
        {
            return restClient.DoRequest(string.Format("{0}/ClientMessages", baseUrl), HttpMethod.Get, string.Empty, GetOrganizationParameters(organizationsIds), GetHeaders());
        }

        public Task<HttpResponseMessage> GetClientMessagesForClient(string clientId)
        {
            return restClient.DoRequest(string.Format("{0}/Clients/{1}/ClientMessages", baseUrl, clientId), HttpMethod.Get, string.Empty, string.Empty, GetHeaders());
        }

        /// <summary>
        /// The message id is chosen by the app and goes into the path; the body carries the rest.
        /// </summary>
        public Task<HttpResponseMessage> CreateClientMessage(string messageId, string jsonRequest)
        {
            // Creating and deleting a message use the same ClientMessages/{id} URL and differ only
            // in the verb. DeleteClientMessage therefore reaches this message only when it is
            // given the same id used here.
            return restClient.DoRequest(string.Format("{0}/ClientMessages/{1}", baseUrl, messageId), HttpMethod.Put, jsonRequest, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> MarkClientMessageRead(string messageId, string jsonRequest)
        {
            // Marking a message as read goes to a sub-path of the message id, and the JSON body
            // says who read it.
            return restClient.DoRequest(string.Format("{0}/ClientMessages/{1}/Read", baseUrl, messageId), HttpMethod.Put, jsonRequest, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> DeleteClientMessage(string messageId)
        {
            // A DELETE sends no body, so the message id in the path is the only thing that selects
            // the message.
            return restClient.DoRequest(string.Format("{0}/ClientMessages/{1}", baseUrl, messageId), HttpMethod.Delete, string.Empty, string.Empty, GetHeaders());
        }

        #endregion

        #region Reports

        public Task<HttpResponseMessage> putAppReportUpdated(string jsonReq)
        {
            // This is the only report sent with PUT. The logged-in, logged-out and
            // client-information-viewed reports below are POSTed.
            return restClient.DoRequest(string.Format("{0}/Reports/AppVersion", baseUrl), HttpMethod.Put, jsonReq, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> ReportResourceLoggedInOffline(string jsonReq)
        {
            // Offline login and logout reports go to separate endpoints. SubmitReport chooses
            // between them by the runtime type of the report.
            return restClient.DoRequest(string.Format("{0}/Reports/ResourceLoggedInOffline", baseUrl), HttpMethod.Post, jsonReq, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> ReportResourceLoggedOutOffline(string jsonReq)
        {
            return restClient.DoRequest(string.Format("{0}/Reports/ResourceLoggedOutOffline", baseUrl), HttpMethod.Post, jsonReq, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> ReportClientInformationViewed(string jsonRequest)
        {
            return restClient.DoRequest(string.Format("{0}/Reports/ClientInformationViewed", baseUrl), HttpMethod.Post, jsonRequest, string.Empty, GetHeaders());
        }

        #endregion

        #region Login and logout

        public Task<HttpResponseMessage> PostLogin(string jsonReq)
        {
            return restClient.DoRequest(string.Format("{0}/Login", baseUrl), HttpMethod.Post, jsonReq, string.Empty, GetHeaders());
        }

        /// <summary>
        /// isSoft selects the SoftSiths path instead of the Siths one.
        /// </summary>
        public Task<HttpResponseMessage> PostSithsBeginSession(string jsonReq, bool isSoft)
        {
            // isSoft picks one path segment. For example, true gives
            // ".../Login/SoftSiths/BeginSession" and false gives ".../Login/Siths/BeginSession".
            return restClient.DoRequest(string.Format("{0}/Login/{1}/BeginSession", baseUrl, isSoft ? "SoftSiths" : "Siths"), HttpMethod.Post, jsonReq, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> PostSithsLogin(string jsonReq, bool isSoft)
        {
            // Makes the same Siths/SoftSiths choice as PostSithsBeginSession. A session begun
            // under one segment is finished under that same segment only when the caller passes
            // the same isSoft to both calls.
            return restClient.DoRequest(string.Format("{0}/Login/{1}", baseUrl, isSoft ? "SoftSiths" : "Siths"), HttpMethod.Post, jsonReq, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> PostYubiKeyLogin(string jsonReq)
        {
            return restClient.DoRequest(string.Format("{0}/Login/YubiKey", baseUrl), HttpMethod.Post, jsonReq, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> PostSamlLogin(string jsonReq)
        {
            return restClient.DoRequest(string.Format("{0}/Login/Saml", baseUrl), HttpMethod.Post, jsonReq, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> PostLogout()
        {
            // The body and query string are both empty. The request carries nothing beyond the URL
            // and the GetHeaders headers.
            return restClient.DoRequest(string.Format("{0}/Logout", baseUrl), HttpMethod.Post, string.Empty, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> PostChangeUserPassword(string resourceId, string jsonRequest)
        {
            // The resource id in the path selects the account, and the body carries the new
            // password and its confirmation.
            return restClient.DoRequest(string.Format("{0}/Resources/{1}/ChangePassword", baseUrl, resourceId), HttpMethod.Post, jsonRequest, string.Empty, GetHeaders());
        }

        #endregion
    }
}
