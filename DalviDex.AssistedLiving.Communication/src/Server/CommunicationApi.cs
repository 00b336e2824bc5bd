/*
 * Sends the communication module's HTTP requests for online devices, online resources and
 * administration messages. Each method builds a URL under the inherited baseUrl and passes it,
 * with the shared headers, to the inherited restClient. The request task is returned without being
 * awaited, so callers read and check the HttpResponseMessage themselves.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.Server;
using Xamarin.Forms;

// DependencyService.Get<ICommunicationApi>() finds this internal class through the attribute.
[assembly: Dependency(typeof(DalviDex.AssistedLiving.Communication.Server.CommunicationApi))]

namespace DalviDex.AssistedLiving.Communication.Server
{
    class CommunicationApi : AbstractAssistedLivingApi, ICommunicationApi
    {
        protected override string DEBUG_TAG => "CommunicationApi";

        public CommunicationApi() : base()
		{
        }

        public Task<HttpResponseMessage> GetOnlineDevices(List<string> organisationsIds)
        {
			// Organisation ids go into the query through GetOrganizationParameters. An empty
			// string is passed as its extra part because this list has no other filter.
			return restClient.DoRequest($"{baseUrl}/Devices", HttpMethod.Get, string.Empty, GetOrganizationParameters(organisationsIds, string.Empty), GetHeaders(), true, 60, false);
		}

		public Task<HttpResponseMessage> GetOnlineDevice(string id)
        {
            return restClient.DoRequest($"{baseUrl}/Devices/{id}", HttpMethod.Get, string.Empty, string.Empty, GetHeaders(), true, 60, false);
        }

        public Task<HttpResponseMessage> GetOnlineResources(List<string> organisationsIds)
        {
            return restClient.DoRequest($"{baseUrl}/Resources/Online", HttpMethod.Get, string.Empty, GetOrganizationParameters(organisationsIds, string.Empty), GetHeaders(), true, 60, false);
        }

        public Task<HttpResponseMessage> GetAdministrationMessages(List<string> organisationsIds, DateTime lastRefresh)
        {
            // The since filter limits the result to messages after lastRefresh. DateTimeHandler
            // formats the time, and GetOrganizationParameters joins the whole "?since=" text with
            // the organisation filter.
            string lastRefreshParameter = $"?since={DateTimeHandler.GetISO8601UTCString(lastRefresh)}";
            return restClient.DoRequest($"{baseUrl}/ResourceMessages/", HttpMethod.Get, string.Empty, GetOrganizationParameters(organisationsIds, lastRefreshParameter), GetHeaders(), true, 60, false);
        }

        public Task<HttpResponseMessage> PutAdministrationMessageReadBy(string messageId, string jsonRequest)
        {
            // The caller's JSON is sent unchanged as the body. The message id goes in the path,
            // and no query parameters are added.
            return restClient.DoRequest($"{baseUrl}/ResourceMessages/{messageId}/Read", HttpMethod.Put, jsonRequest, string.Empty, GetHeaders(), true, 60, false);
        }
    }
}
