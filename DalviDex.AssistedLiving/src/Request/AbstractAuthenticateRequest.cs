/*
 * Base class for login requests. After the base checks, it validates the device time.
 * ProcessRequest then waits for any background cache sync to finish, hands the response to the
 * subclass's PerformLogin and returns that response once PerformLogin has filled it. Any failure
 * unauthorizes the resource before the exception leaves the method. Subclasses call the protected
 * helpers to refresh the basic data cache, install the session token and HMAC authenticator, and
 * authorize the resource against its organization.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Server;
using SharedCore.Settings.Model;
using SharedCore.Time;

namespace DalviDex.AssistedLiving.Request
{
    public abstract class AbstractAuthenticateRequest : AbstractActivatedLicenseRequest<AuthenticateResponse, IAssistedLivingSupportedCore>
    {
        private readonly string DEBUG_TAG = "AbstractLoginRequest";

        /// <summary>
        /// Implementations fill the given response and return the logged-in resource. Returning
        /// null makes ProcessRequest fail with SERVER_CONNECTION_FAILED.
        /// </summary>
        internal abstract Task<Resource> PerformLogin(AuthenticateResponse response);

        protected bool EnableOnlineFunctionallityDuringLogin { get; set; } = true;

        protected int MaxDataCacheAgeHours { get; set; }
        protected int MaxAccessCacheAgeHours { get; set; }

        protected bool OnlineLoginRequired { get; set; }
        protected bool RefreshDataCache { get; set; }
        protected bool RefreshAccessCache { get; set; }

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            // Runs only after the base preconditions have passed, so device time is checked only
            // for a request those checks accept.
            await TimeManager.ValidateDeviceTime<ServerConnection>(Core.ConnectionStatus);
        }



        protected override async Task<AuthenticateResponse> ProcessRequest()
        {
            try
            {
                var response = new AuthenticateResponse();

                var timeBeforeLogin = TimeManager.GetTimeUTC();

                Logger.Info(DEBUG_TAG, "Login started");

                // Login waits here so it never overlaps a background cache synchronization.
                await WaitForBackgroundSync();

                var resource = await PerformLogin(response);
                // This exception is thrown inside the try block, so the SharedCoreException
                // handler below catches it and unauthorizes the resource before rethrowing.
                if (resource == null)
                    throw new SharedCoreException(SharedCoreErrorCode.SERVER_CONNECTION_FAILED);

                Logger.Info(DEBUG_TAG, $"Authentication finished for resource {resource.ObjectId}");

                return response;
            }
            catch (AssistedLivingException ex)
            {
                // The two typed handlers use a bare throw, so callers get the original exception
                // and stack trace. Only other exception types are wrapped as UNKNOWN_ERROR.
                Logger.Info(DEBUG_TAG, $"LoginRequest failed with AssistedLivingException: {ex}");
                await Core.AssistedLivingManager.Authorization.UnauthorizeResource();
                throw;
            }
            catch (SharedCoreException ex)
            {
                Logger.Info(DEBUG_TAG, $"LoginRequest failed with SharedCoreException: {ex}");
                await Core.AssistedLivingManager.Authorization.UnauthorizeResource();
                throw;
            }
            catch (Exception ex)
            {
                // Catches everything not handled above, including errors from unauthorizing.
                Logger.Info(DEBUG_TAG, $"LoginRequest failed with Exception: {ex}");
                await Core.AssistedLivingManager.Authorization.UnauthorizeResource();
                throw new SharedCoreException(SharedCoreErrorCode.UNKNOWN_ERROR, ex);
            }
        }

        internal async Task WaitForBackgroundSync()
        {
            // The status text is set only if a sync is running when the method is entered, and
            // this method does not clear it.
            if (Core.AssistedLivingManager.Cache.BackgroundSyncInProgress)
            {
                UpdateStatus(SharedResources.Resources.SharedResource.TextBackgroundUpdateOngoing);
            }

            // Polls the flag every 100 ms and returns only once it reads false. If no sync is
            // running, it returns at once.
            while (Core.AssistedLivingManager.Cache.BackgroundSyncInProgress)
            {
                await Task.Delay(100);
            }
        }

        /// <summary>Performs a syncronization of the basic data</summary>
        protected async Task<bool> RefreshBasicDataCache()
        {
            var basicDataSynced = false;

            // The synchronization is attempted only when the connection check reports CanConnect.
            // Any other state is logged and returns false.
            var serverConnectionState = await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true);

            if (serverConnectionState == ServerConnectionState.CanConnect)
            {
                try
                {
                    UpdateStatus(SharedResources.Resources.SharedResource.CoreStatusSynchronizing);

                    basicDataSynced = await Core.AssistedLivingManager.Cache.SynchronizeResources();

                    // This throw is caught by the handler just below, so a failed sync is logged
                    // and reported as false instead of propagating.
                    if (!basicDataSynced)
                        throw new SharedCoreException(SharedCoreErrorCode.COULD_NOT_SYNCHRONIZE);
                }
                catch (Exception ex)
                {
                    Logger.Error(DEBUG_TAG, $"Exception during Syncronization of BasicData. Exception {ex}", ex);
                }
                finally
                {
                    // Clears the status whether the sync succeeded, failed or threw.
                    UpdateStatus(string.Empty);
                }
            }
            else
            {
                Logger.Debug(DEBUG_TAG, "Unable to contact server, unable to update Basic DataCache");
            }

            return basicDataSynced;
        }

        protected async Task PerformCommonPostOnlineLoginActions(string sessionToken, string dataEncryptionKey)
        {
            Logger.Info(DEBUG_TAG, "Running common post-login actions...");

            // Set session token to be included in subsequent http-requests
            Core.AssistedLivingManager.Server.SetSessionToken(sessionToken);

            var dataSecurity = Core.Settings.GetCoreSetting<Settings.DataSecurity>(Settings.AssistedLivingSettingTypes.DataSecurityType);
            // The encryption key is required and applied only when HMAC256 data security is
            // configured. Otherwise only the session token is set.
            if (dataSecurity == Settings.DataSecurity.HMAC256Enabled)
            {
                if (string.IsNullOrEmpty(dataEncryptionKey))
                {
                    Logger.Error(DEBUG_TAG, "Missing encryption key in Login-response!", null);
                    throw new SharedCoreException(SharedCoreErrorCode.SERVER_OTHER_ERROR, "No encryption key returned by server.");
                }

                // Only the masked form of the key is written to the log.
                Logger.Info(DEBUG_TAG, "Data encryption key detected: " + dataEncryptionKey.MaskWithStars());

                // Store the new encryption key
                await Core.BaseStorage.SetEncryptionKey(dataEncryptionKey);

                // Set HMAC sha256-authenticator
                var deviceId = Core.Settings.GetCoreSetting<string>(SharedCore.Settings.SharedSettingTypes.DeviceId);
                // The key is stored before the authenticator is installed. The authenticator pairs
                // the device id setting with the same key.
                Core.AssistedLivingManager.Server.SetHmacSha256Authenticator(new HmacSha256Authenticator(deviceId, dataEncryptionKey));
            }
        }

        /// <summary>
        /// Performs organization lookup and authorization of the resource</summary>
        /// <param name="loggedInResource">The Resource.</param>
        /// <param name="sessionToken">The session token.</param>
        /// <param name="twoFactorToken">The two-factor token.</param>
        protected async Task PerformCommonPostLoginActions(Resource loggedInResource, string sessionToken, string twoFactorToken)
        {
            // figure out which Organization this resource belongs to
            var organizations = await Core.AssistedLivingManager.Model.GetOrganizationsForResource(loggedInResource.ObjectId);
            // When the resource belongs to several organizations, only the first one returned is
            // used. An empty result stops the login with ResourceHasNoOrganization.
            var organization = organizations.FirstOrDefault();
            if (organization == null)
                throw new AssistedLivingException(AssistedLivingErrorCode.ResourceHasNoOrganization);

            Logger.Debug(DEBUG_TAG, "Organization selected: " + organization.Name);

            var deviceId = Core.Settings.GetCoreSetting<string>(SharedCore.Settings.SharedSettingTypes.DeviceId);
            // Authorization receives the organization found above, the device id, the app version
            // and both tokens exactly as the subclass passed them.
            await Core.AssistedLivingManager.Authorization.AuthorizeAssistedLivingResource(loggedInResource, organization, deviceId,
                Core.AppVersion, sessionToken, twoFactorToken);
        }
    }
}
