/*
 * Declares the outgoing side: navigation and notification calls plus one send method per reply.
 * Most of these methods take the partner bundle and package name, so a reply can carry the bundle
 * back to the requesting package.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TellaRen.Settings;

namespace DalviDex.Integration.DalsaTra
{
    /// <summary>
    /// Interface handling the outgoing traffic to DalsaTra
    /// </summary>
    public interface IDalsaTraIntegrationTransport
    {
        void MoveBack();
        void Focus();

        void UpdateTransportStatusNotification(string message);

        /// <summary>
        /// Unlike SendRegistrationResponse, this returns void and takes no token. Both methods take
        /// the response action and the code as a plain string and int, so nothing here ties them to
        /// the contract's constants.
        /// </summary>
        void SendGenericRegistrationResponse(string contractResponse, int contractCode, object partnerBundle, string message, string partnerPackageName);

        Task SendRegistrationResponse(string contractResponse, int contractCode, object partnerBundle, string message, string partnerPackageName, string token);
        Task StartIntegrationService();
        Task StopIntegrationServiceResponse();
        Task SendCheckLocksResponse(object partnerBundle, string partnerPackageName, List<string> externalClientIds, List<int> foundClientObjectTypes);
        Task SendGetCustomersResponse(object partnerBundle, string partnerPackageName, List<string> externalClientIds);
        Task SendBtOpSuccessResponse(object partnerBundle, string partnerPackageName, string deviceControlled);
        /// <summary>
        /// CoreInformation comes from TellaRen.Settings, so this interface depends on that
        /// assembly.
        /// </summary>
        Task SendCoreInformationResponse(object partnerBundle, string partnerPackageName, CoreInformation coreInformation);
        Task SendSearchDeviceResponse(object partnerBundle, string partnerPackageName, List<string> externalClientIds);
    }
}
