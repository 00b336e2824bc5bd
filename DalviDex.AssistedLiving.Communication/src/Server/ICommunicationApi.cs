using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Server;

namespace DalviDex.AssistedLiving.Communication.Server
{
    /// <summary>
    /// The care backend's communication calls (implemented by CommunicationApi); callers read the
    /// raw HttpResponseMessage.
    /// </summary>
    public interface ICommunicationApi : ICommonAssistedLivingApi
    {
        Task<HttpResponseMessage> GetOnlineDevices(List<string> organisationsIds);

        Task<HttpResponseMessage> GetOnlineResources(List<string> organisationsIds);

        /// <summary>
        /// The messages changed since lastRefresh.
        /// </summary>
        Task<HttpResponseMessage> GetAdministrationMessages(List<string> organisationsIds, DateTime lastRefresh);

        Task<HttpResponseMessage> PutAdministrationMessageReadBy(string messageId, string jsonRequest);
    }
}
