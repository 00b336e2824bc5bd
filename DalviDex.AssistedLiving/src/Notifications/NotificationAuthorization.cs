/*
 * Keeps a resource id and a device id for a notification authorization and hands the rest to the
 * base class. Authorize stores both ids before calling base, and Unauthorize only forwards to
 * base.
 */
using System.Threading.Tasks;
using SharedCore.Authorization;
using SharedCore.Server;
using System;

namespace DalviDex.AssistedLiving.Notifications
{
    public class NotificationAuthorization : AbstractAuthorization
    {
        public string DeviceId { get; set; } = string.Empty;
        public string ResourceId { get; set; } = string.Empty;

        public Task Authorize(string resourceId, string deviceId)
        {
            DeviceId = deviceId;
            ResourceId = resourceId;

            // DateTime.MaxValue, the largest value a DateTime can hold, is what the base Authorize
            // receives.
            return base.Authorize(DateTime.MaxValue);
        }

        public Task Unauthorize()
        {
            return base.Unauthorize();
        }
    }
}
