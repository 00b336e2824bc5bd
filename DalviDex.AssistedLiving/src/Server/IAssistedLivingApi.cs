/*
 * Declares the assisted living server calls on top of ICommonAssistedLivingApi. Each call returns
 * the raw HttpResponseMessage, so callers check the status and read the body themselves. Requests
 * are passed as ready-made JSON strings, single ids or lists of organization ids. The calls cover
 * registration, settings, organizations, clients, resources, groups, permissions, client messages,
 * offline login reporting, notifications, and the login, logout and password calls.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace DalviDex.AssistedLiving.Server
{
    /// <summary>
    /// Web API used to talk to the server.
    /// </summary>
    public interface IAssistedLivingApi : ICommonAssistedLivingApi
	{
        Task<HttpResponseMessage> Register(string jsonRequest);
        Task<HttpResponseMessage> GetUnregisteredSettings(string identifier);
        Task<HttpResponseMessage> getAppSettings(string deviceId);
        Task<HttpResponseMessage> putAppReportUpdated(string jsonReq);
        Task<HttpResponseMessage> GetOrganizations(string deviceId);
        /// <summary>
        /// Takes a list of organization ids, as do the resource, group and client message reads, so
        /// one request can cover several organizations.
        /// </summary>
        Task<HttpResponseMessage> GetClients(List<string> organizationsIds);
        Task<HttpResponseMessage> GetResources(List<string> organizationsIds);
        Task<HttpResponseMessage> GetGroups(List<string> organizationsIds);

        /// <summary>
        /// Permissions and role types are requested without any arguments.
        /// </summary>
        Task<HttpResponseMessage> GetPermissions();
        Task<HttpResponseMessage> GetRoleTypes();

        Task<HttpResponseMessage> GetClientMessages(List<string> organizationsIds);
        Task<HttpResponseMessage> GetClientMessagesForClient(string clientId);
        /// <summary>
        /// Creating and marking a client message take the message id separately from the JSON body;
        /// deleting needs only the id.
        /// </summary>
        Task<HttpResponseMessage> CreateClientMessage(string messageId, string jsonRequest);
        Task<HttpResponseMessage> MarkClientMessageRead(string messageId, string jsonRequest);
        Task<HttpResponseMessage> DeleteClientMessage(string messageId);

        Task<HttpResponseMessage> ReportResourceLoggedInOffline(string jsonReq);

        Task<HttpResponseMessage> ReportResourceLoggedOutOffline(string jsonReq);

        Task<HttpResponseMessage> ReportClientInformationViewed(string jsonRequest);
        Task<HttpResponseMessage> RegisterForNotifications(string jsonRequest);
        Task<HttpResponseMessage> ReportMobilePhonesVersion(string phoneId, string jsonReq);
        Task<HttpResponseMessage> PostLogin (string jsonReq);
        /// <summary>
        /// Takes an isSoft flag, as PostSithsLogin does, alongside the JSON request.
        /// </summary>
        Task<HttpResponseMessage> PostSithsBeginSession(string jsonReq, bool isSoft);
        Task<HttpResponseMessage> PostSithsLogin(string jsonReq, bool isSoft);
        Task<HttpResponseMessage> PostYubiKeyLogin(string jsonReq);
        Task<HttpResponseMessage> PostSamlLogin(string jsonReq);
        Task<HttpResponseMessage> PostLogout();
        Task<HttpResponseMessage> PostChangeUserPassword(string resourceId, string jsonRequest);
    }
}
