/*
 * Returns the services ordered for one client, reading first from the local model and falling back
 * to the server when the model yields null or an empty collection and the connection check reports
 * connected. Each server entry is matched to a local service by id, and any matches are written
 * back to the local model so later calls find them there. An exception during the fallback is
 * logged and gives an empty result.
 */
using SharedCore.Logging;
using DalviDex.AssistedLiving.TimeAndAttendance.Response;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.Request;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;


namespace DalviDex.AssistedLiving.TimeAndAttendance.Request
{
    public class GetOrderedServicesByClientIdRequest : AbstractGetServicesRequest
    {

        public string ClientId { get; set; } = string.Empty;
        protected override async Task<GetServicesResponse> ProcessRequest()
        {
            ServiceCollection? orderedServices = await this.Core.TimeAndAttendance.Model.GetOrderedServicesForClient(this.ClientId);

            // Null and empty are treated alike, so a client with no ordered services sends this
            // request to the server on every call.
            if (orderedServices == null || orderedServices.Count == 0)
            {
                orderedServices = new ServiceCollection();
                try
                {
                    SharedCore.Server.ServerConnectionState result = await this.Core.ConnectionStatus.GetConnectionStatus<DalviDex.AssistedLiving.TimeAndAttendance.Server.ServerConnection>(true);
                    if (result == SharedCore.Server.ServerConnectionState.Connected)
                    {
                        List<DalviDex.AssistedLiving.TimeAndAttendance.Server.Model.JSONOrderedService> orderedServicesOnServer = await this.Core.TimeAndAttendance.Server.GetClientsOngoingOrderedServices(this.ClientId, this.Core.TimeAndAttendance.Authorization.CurrentOrganizationId);

                        foreach (DalviDex.AssistedLiving.TimeAndAttendance.Server.Model.JSONOrderedService item in orderedServicesOnServer)
                        {
                            // A server entry whose id has no local service is skipped without
                            // notice.
                            Service? service = await (this.Core.TimeAndAttendance.Model.GetServiceById(item.Id));
                            if (service != null)
                            {
                                orderedServices.Add(service);
                            }
                        }
                        // Only a non-empty result is stored, so an empty server answer leaves the
                        // stored entry for the client unchanged.
                        if (orderedServices.Count > 0)
                        {
                            // Update cache
                            await this.Core.TimeAndAttendance.Model.UpdateOrderedServicesForClient(this.ClientId, orderedServices);
                        }

                    }

                }
                catch (Exception ex)
                {
                    SharedCore.Logging.Logger.Error("GetOrderedServicesByClientIdRequest", string.Format("Failed getting Ordered services for Client {0}. Message: {1}", ClientId, ex), ex);
                    // This discards any services added before the exception, so the response never
                    // holds a partial list.
                    orderedServices = new ServiceCollection();

                }
            }

            return new GetServicesResponse()
            {
                Services = orderedServices,
            };

        }
    }
}
