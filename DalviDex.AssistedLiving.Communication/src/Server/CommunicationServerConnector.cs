/*
 * Calls the backend's communication endpoints through the ICommunicationApi implementation, which
 * is resolved from the Xamarin.Forms DependencyService and handed to the base class. Each fetch
 * awaits the raw HTTP response and checks its status with VerifyHTTPStatusCode. It then reads the
 * body as text, deserializes it with JsonHelper and maps each JSON object to its model type with
 * Mapper. SubmitReport turns a read report into a JSON PUT body and returns the outcome as a bool.
 * The constructor is internal, so only the module creates connectors, as CommunicationManager
 * does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using DalviDex.AssistedLiving.Communication.Authorization;
using DalviDex.AssistedLiving.Communication.Model;
using DalviDex.AssistedLiving.Communication.Model.Reports;
using DalviDex.AssistedLiving.Communication.Server.Objects;
using DalviDex.AssistedLiving.Communication.Server.Request;
using DalviDex.AssistedLiving.Communication.Server.Response;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Server;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Settings;

namespace DalviDex.AssistedLiving.Communication.Server
{
    /// <summary>
    /// The communication calls to the care backend: online devices and resources, administration
    /// messages and their read reports. A fetch returns null when the server does not answer with
    /// success, so the caller can keep what it has stored.
    /// </summary>
    public class CommunicationServerConnector : AbstractAssistedLivingServerConnector<ICommunicationApi>
    {
        private const string DEBUG_TAG = "CommunicationServerConnector";

        /// <summary>
        /// The API implementation is resolved once, when the connector is built, so it has to be
        /// registered with DependencyService before then.
        /// </summary>
        internal CommunicationServerConnector(ICommunicationAuthorization communicationAuthorization, ISettingsManager settings)
            : base(communicationAuthorization, settings, DependencyService.Get<ICommunicationApi>())
        {
        }

        internal async Task<List<OnlineDevice>> GetOnlineDevices(List<string> organizationIds)
        {
            HttpResponseMessage response = await ServerApi.GetOnlineDevices(organizationIds);
            if (!VerifyHTTPStatusCode(response.StatusCode))
            {
                // A failed status gives null instead of an exception, and callers keep their
                // stored data when they see it.
                return null;
            }

            var jsonResponse = JsonHelper.DeserializeObject<JsonOnlineDevicesResponse>(await response.Content.ReadAsStringAsync());
            // An answer with no devices gives an empty list, not null, so a null at the caller
            // means only a failed status.
            return jsonResponse.Devices.Select(device => Mapper.MapToModel<JsonOnlineDevice, OnlineDevice>(device)).ToList();
        }

        internal async Task<ResourceOnlineStatusMappingsCollection> GetOnlineResources(List<string> organizationIds)
        {
            HttpResponseMessage response = await ServerApi.GetOnlineResources(organizationIds);
            if (!VerifyHTTPStatusCode(response.StatusCode))
            {
                return null;
            }

            var jsonResponse = JsonHelper.DeserializeObject<JsonOnlineResourcesResponse>(await response.Content.ReadAsStringAsync());
            var mappings = new ResourceOnlineStatusMappingsCollection();
            // Each JSON status becomes one mapping of resource, device and app type.
            mappings.AddRange(jsonResponse.OnlineResources.Select(status => Mapper.MapToModel<JsonResourceOnlineStatus, ResourceOnlineStatusMappings>(status)));
            return mappings;
        }

        /// <summary>
        /// The messages changed since the given time, with their receivers and readers.
        /// </summary>
        internal async Task<AdministrationMessageCollection> GetAdministrationMessages(List<string> organizationIds, DateTime since)
        {
            // `since` goes straight to the API. DateTime.MinValue asks for every message.
            HttpResponseMessage response = await ServerApi.GetAdministrationMessages(organizationIds, since);
            if (!VerifyHTTPStatusCode(response.StatusCode))
            {
                return null;
            }

            var jsonResponse = JsonHelper.DeserializeObject<JsonAdministrationMessagesResponse>(await response.Content.ReadAsStringAsync());
            var administrationMessages = new AdministrationMessageCollection();
            administrationMessages.AddRange(jsonResponse.ResourceMessages.Select(message => Mapper.MapToModel<JsonAdministrationMessage, AdministrationMessage>(message)));
            return administrationMessages;
        }

        /// <summary>
        /// The only report of this module is the read report, sent as PUT ResourceMessages/{id}/Read.
        /// </summary>
        internal async Task<bool> SubmitReport(Report report)
        {
            // Only AdministrationMessageReadByReport is handled. The message id goes into the path
            // and the resource id into the body.
            if (report is AdministrationMessageReadByReport readByReport)
            {
                var request = new JsonAdministrationMessageReadByRequest
                {
                    ResourceId = readByReport.ResourceId
                };
                HttpResponseMessage response = await ServerApi.PutAdministrationMessageReadBy(readByReport.MessageId, JsonConvert.SerializeObject(request));

                if (VerifyHTTPStatusCode(response.StatusCode))
                {
                    Logger.Debug(DEBUG_TAG, "SubmitReport was successfull");
                    return true;
                }

                Logger.Debug(DEBUG_TAG, "SubmitReport was unsuccessfull");
                // A non-success status gives false. The caller decides what to do with the report.
                return false;
            }

            // Any other report type throws instead of returning false, so it does not look like a
            // refusal by the server.
            throw new NotSupportedException(report.GetType() + " is not a report of the communication module");
        }
    }
}
