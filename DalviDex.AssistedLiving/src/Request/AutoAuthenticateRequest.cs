/*
 * Logs a user in offline by matching a resource ID against the locally cached resource collection.
 * The constructor disables online login and cache refreshes, allowing cached data up to 48 hours
 * old and access data up to 24 hours old. PerformLogin loads all cached resources, CheckLogin
 * picks the matching one, and the common post-login actions then run with the supplied session and
 * two-factor tokens.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using SharedCore;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Settings;

namespace DalviDex.AssistedLiving.Request
{
    public class AutoAuthenticateRequest : AbstractAuthenticateRequest
    {

        private readonly string DEBUG_TAG = "BruteForceLoginRequest";

        public string ResourceId { get; set; } = string.Empty;

        public string SessionToken { get; set; } = string.Empty;

        public string TwofactorToken { get; set; } = string.Empty;


        /// <summary>
        /// Online functionality stays off during login, so this request depends on the cached data
        /// alone.
        /// </summary>
        public AutoAuthenticateRequest()
        {
            EnableOnlineFunctionallityDuringLogin = false;
            RefreshDataCache = false;
            MaxDataCacheAgeHours = 48;
            RefreshAccessCache = false;
            MaxAccessCacheAgeHours = 24;
            OnlineLoginRequired = false;
        }


        internal override async Task<Resource?> PerformLogin(AuthenticateResponse response)
        {
            Logger.Debug(DEBUG_TAG, "Performing login");
            // Marked offline because only the cache is consulted and no server call is made.
            response.IsLoggedInOnline = false;

            // Find the cached resource matching the provided resource ID.
            Logger.Debug(DEBUG_TAG, "Verifying resource against existing cache...");
            UpdateStatus(SharedResources.Resources.SharedResource.CoreStatusAuthenticatingUser);

            ResourceCollection resources = await Core.AssistedLivingManager.Model.GetAllResources();

            Resource loggedInResource = CheckLogin(resources);

            // Called with whatever CheckLogin returned, which is null when no cached resource
            // matches.
            await PerformCommonPostLoginActions(loggedInResource, SessionToken, TwofactorToken);

            return loggedInResource;
        }


        /// <summary>
        /// Scans in collection order and returns the first resource whose ObjectId equals
        /// ResourceId, or null if none does.
        /// </summary>
        private Resource? CheckLogin(ResourceCollection collection)
        {
            Resource? loggedInResource = null;

            foreach (Resource resource in collection)
            {
                if (resource.ObjectId.Equals(ResourceId))
                {
                    Logger.Debug(DEBUG_TAG, "Login successful");
                    loggedInResource = resource;
                    break;        // No need to look any further.
                }
            }

            return loggedInResource;
        }
    }
}
