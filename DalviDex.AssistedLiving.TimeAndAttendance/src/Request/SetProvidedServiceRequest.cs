/*
 * Records that a service was given during a performed client activity. The activity is looked up
 * by ClientActivityId, and a missing one ends the request with a TimeAndAttendanceException.
 * Otherwise a new ProvidedService tying the activity to ServiceId is stored and handed back in the
 * response.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Logging;
using DalviDex.AssistedLiving.TimeAndAttendance.Exceptions;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Response;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Request
{
    /// <summary>
    /// Records a service as provided during a performed client activity.
    /// </summary>
    public class SetProvidedServiceRequest : AbstractWorkshiftStartedRequest<SetProvidedServiceResponse, ITimeAndAttendanceSupportedCore>
    {
        private const string DEBUG_TAG = "SetProvidedServiceRequest";

        public string ClientActivityId { get; set; } = string.Empty;

        public string ServiceId { get; set; } = string.Empty;

        protected override async Task<SetProvidedServiceResponse> ProcessRequest()
        {
            // The lookup comes before the store, so a missing activity leaves nothing written.
            var clientActivity = await Core.TimeAndAttendance.Model.GetPerformedClientActivityById(ClientActivityId);
            if (clientActivity == null)
            {
                throw new TimeAndAttendanceException(TimeAndAttendanceErrorCode.MissingClientActivity);
            }

            // Each call gets a new id, so two calls with the same activity and service store two
            // records; the "N" format gives 32 hex digits with no hyphens.
            var providedService = new ProvidedService
            {
                ObjectId = Guid.NewGuid().ToString("N"),
                ClientActivityId = ClientActivityId,
                ServiceId = ServiceId
            };
            await Core.TimeAndAttendance.Model.StoreProvidedService(providedService);

            Logger.Info(DEBUG_TAG, $"Service {ServiceId} provided in ClientActivity {ClientActivityId}");
            return new SetProvidedServiceResponse(providedService);
        }
    }
}
