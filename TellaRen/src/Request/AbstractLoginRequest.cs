/*
 * Runs the shared login sequence; subclasses supply only the authentication step.
 * VerifyPreconditions logs out any user who is already authorized and validates the device time.
 * ProcessRequest then checks the allowed app versions, calls the abstract PerformAuthentication,
 * confirms authorization and refreshes the data cache. After that it configures communication,
 * push notifications, time and attendance, client messages and digital keys, in that order. The
 * protected flags set in subclass constructors steer the flow: the two data cache flags decide
 * whether RefreshCache downloads, accepts the cache or fails, and
 * EnableOnlineFunctionallityDuringLogin skips or limits each server-dependent step. Any exception
 * that escapes the sequence revokes authorization and is rethrown.
 */
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving;
using DalviDex.AssistedLiving.Communication;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using TellaRen.Exceptions;
using TellaRen.Response;
using SharedCore;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Request;
using SharedCore.Server;
using SharedCore.Time;
using SharedCore.Settings;
using SharedCore.Settings.Model;
using SharedResources.Resources;

namespace TellaRen.Request
{
    /// <summary>
    /// Base type for a Login request, is the core of every login made in a DalviDex solution
    /// </summary>
    /// <seealso cref="DalviDex.AssistedLiving.TimeAndAttendance.ITimeAndAttendanceSupportedCore" />
    /// <seealso cref="DalviDex.AssistedLiving.Communication.IAssistedLivingCommunicationSupportedCore" />
    /// <seealso cref="DalviDex.AssistedLiving.DigitalKey.IDigitalKeySupportedCore" />
    /// <seealso cref="TellaRen.Response.LoginResponse" />
    /// <seealso cref="IModuleSupportedCore" />
    public abstract class AbstractLoginRequest : AbstractActivatedLicenseRequest<LoginResponse, IModuleSupportedCore>
    {
        #region Delegates
        /// <summary>
        /// Declares the asynchronous deprecated version event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <returns></returns>
        public delegate Task AsyncDeprecatedVersionEventHandler(object sender);

        /// <summary>
        /// Async delegate for UpgradeAvailable
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="softwareUpgradeInformation">The software upgrade information.</param>
        /// <returns>True to install upgrade, false to ignore upgrade</returns>
        public delegate Task<bool> AsyncUpgradeEventHandler(object sender, SoftwareUpgradeInformation softwareUpgradeInformation);
        #endregion Delegates

        #region Events
        /// <summary>
        /// Occurs when [upgrade available].
        /// </summary>
        public event AsyncUpgradeEventHandler UpgradeAvailable;

        /// <summary>
        /// Occurs when [deprecated version warning].
        /// </summary>
        public event AsyncDeprecatedVersionEventHandler DeprecatedVersionWarning;
        #endregion Events

        #region Properties
        /// <summary>
        /// Gets or sets the maximum age of the access cache hours.
        /// </summary>
        /// <value>
        /// The maximum age of the access cache hours.
        /// </value>
        protected int MaxAccessCacheAgeHours { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [force refresh data cache].
        /// </summary>
        /// <value>
        /// <c>true</c> if [force refresh data cache]; otherwise, <c>false</c>.
        /// </value>
        protected bool ForceRefreshDataCache { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [refresh access cache].
        /// </summary>
        /// <value>
        /// <c>true</c> if [refresh access cache]; otherwise, <c>false</c>.
        /// </value>
        protected bool RefreshAccessCache { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [perform software check].
        /// </summary>
        /// <value>
        /// <c>true</c> if [perform software check]; otherwise, <c>false</c>.
        /// </value>
        protected bool PerformSoftwareCheck { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable online functionallity during login].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable online functionallity during login]; otherwise, <c>false</c>.
        /// </value>
        protected bool EnableOnlineFunctionallityDuringLogin { get; set; } = true;
        
        /// <summary>
        /// Gets or sets a value indicating whether [refresh data cache]. Is used in cases where the data cache is allowed to be outdated.
        /// </summary>
        /// <value>
        /// <c>true</c> if [refresh data cache]; otherwise, <c>false</c>.
        /// </value>
        protected bool RefreshDataCache { get; set; } = true;
        #endregion Properties

        #region Fields
        /// <summary>
        /// The debug tag
        /// </summary>
        private readonly string DEBUG_TAG = "AbstractLoginRequest";
        #endregion Fields

        #region Methods
        /// <summary>
        /// Verifies the preconditions.
        /// </summary>
        protected override async Task VerifyPreconditions()
        {
            // The base checks run first, so a failure there stops the method before the current
            // user is logged out.
            await base.VerifyPreconditions();
            // A login always replaces the current session, so an already authorized resource is
            // logged out first, using the stored core token.
            if (Core.AssistedLivingManager.Authorization.IsAuthorized)
            {
                Logger.Debug(DEBUG_TAG, $"Another user ({Core.AssistedLivingManager.Authorization.CurrentUserId}) is attempting to login, logging out current user.");
                var logoutRequest = new LogoutRequest
                {
                    LogoutReason = "Another user is attempting to login, logging out current user.",
                    Token = Core.Settings.GetCoreSetting<string>(SharedSettingTypes.CoreToken)
                };
                // The logout request runs against the same core as this login, so it acts on the
                // session that is about to be replaced.
                logoutRequest.SetExecutingCore(Core);
                // The logout is awaited, and any exception it throws is not caught here, so it
                // stops this login before ProcessRequest runs.
                await logoutRequest.Process();
                // Waits one second after the logout finishes before the device time check and the
                // rest of the login continue.
                await Task.Delay(TimeSpan.FromSeconds(1));
            }

            // The device time is validated on every login, whether or not a logout happened, as
            // the last precondition.
            await TimeManager.ValidateDeviceTime<ServerConnection>(Core.ConnectionStatus);
        }

        /// <summary>
        /// Processes the request.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="DalviDex.AssistedLiving.Exceptions.AssistedLivingException"></exception>
        /// <exception cref="TellaRen.Exceptions.TellaRenException"></exception>
        /// <exception cref="SharedCore.Exceptions.SharedCoreException"></exception>
        protected override async Task<LoginResponse> ProcessRequest()
        {
            // Holds the failure from any step in the try block, so cleanup and the rethrow happen
            // in one place after the catches.
            Exception loginException = null;
            // Both flags start false. IsLoggedInOnline changes only if PerformAuthentication sets
            // it, and IsLockSmith only near the end of a successful run.
            var response = new LoginResponse
            {
                IsLockSmith = false,
                IsLoggedInOnline = false
            };

            // Every step from the version check through LoginCompleted is covered by this block,
            // so a failure at any point revokes authorization below.
            try
            {
                var startTime = TimeManager.GetTimeUTC();

                Logger.Info(DEBUG_TAG, "Login started");

                //now we check so that the app version is not deprecated and can continue login
                var checkSoftwareRequest = new CheckAllowedSoftwareVersionsRequest();
                // The version check runs before authentication, so an obsolete app fails without
                // ever contacting the login endpoint.
                checkSoftwareRequest.SetExecutingCore(Core);

                var allowedSoftwareVersions = await checkSoftwareRequest.Process();
                // An obsolete version aborts the login. A deprecated version only raises the
                // warning event, and the login then continues.
                if (allowedSoftwareVersions.HasObsoleteVersion)
                {
                    // This exception is caught by the SharedCoreException handler below, which
                    // leads to unauthorization and a rethrow.
                    throw new SharedCoreException(SharedCoreErrorCode.UnableToAuthenticateBecauseOfInvalidAppVersion);
                }
                else if (allowedSoftwareVersions.HasDeprecatedVersion)
                {
                    // The warning is raised only when there are subscribers. With several
                    // handlers, invoking the multicast delegate returns only the last handler's
                    // task, so only that one is awaited.
                    if (DeprecatedVersionWarning != null)
                    {
                        await DeprecatedVersionWarning.Invoke(this);
                    }
                }

                //and we login
                await PerformAuthentication(response);

                // Authentication may return without throwing, so authorization is checked
                // explicitly before any cache or module setup runs.
                if (!Core.AssistedLivingManager.Authorization.IsAuthorized)
                    throw new TellaRenException(TellaRenErrorCode.LoginFailed);

                // RefreshCache can throw when no usable cache exists. A stale but valid cache that
                // could not be refreshed lets the login continue.
                await RefreshCache();
                // The configure steps run in a fixed order. Some swallow their own errors, but any
                // exception that escapes one skips the remaining steps and fails the login.
                await ConfigureCommunication();
                await ConfigurePushNotifications();
                await ConfigureTimeAndAttendance();
                await ConfigureClientMessages();
                // Digital key setup runs last among the modules and ends by loading lock access
                // schedules into the current workspace.
                await ConfigureDigitalKey();

                // The session-invalid subscription is made only after every module is configured,
                // so it is never active for a half-finished login.
                Core.SubscribeToSessionInvalid();

                // Clears any earlier forced logout signal, so the new session does not start in a
                // forced-logout state.
                Core.ForcedLogoutSignaled = false;

                //Force logout alarm should be disabled
                Core.ForceResourceLogout = false;
                // The reason is reset together with the flag, so no reason from an earlier session
                // is left behind.
                Core.ForceResourceLogoutReson = string.Empty;

                //Screen lock should also be deactivated
                Core.ScreenLockActive = false;
                // Records the local time of the deactivation, which marks the start of the
                // unlocked state for this session.
                Core.LastScreenLockDeactivationTime = TimeManager.GetTimeLocal();
                // Resource settings are loaded for the user who is now authorized, after all
                // module setup is done.
                await Core.Settings.LoadResourceSettings(Core.AssistedLivingManager.Authorization.CurrentUserId);
                // The locksmith flag is copied from the digital key permissions, so it is set on
                // the response only when the whole login succeeds.
                response.IsLockSmith = Core.DigitalKeyManager.Authorization.Permissions.IsLocksmithEnabled;

                // Clears the status text that the earlier steps set.
                UpdateStatus(string.Empty);
                // LoginCompleted is set only on this success path, after every earlier step has
                // finished without an exception.
                Core.LoginCompleted = true;
                Logger.Info(DEBUG_TAG, $"Login finished for resource {Core.AssistedLivingManager.Authorization.CurrentUserId}");
            }
            catch (AssistedLivingException ale)
            {
                // The three typed exception families are stored unchanged, so callers get the
                // original error code.
                Logger.Info(DEBUG_TAG, $"LoginRequest failed with AssistedLivingException: {ale}");
                loginException = ale;
            }
            catch (TellaRenException xle)
            {
                Logger.Info(DEBUG_TAG, $"LoginRequest failed with TellaRenException: {xle}");
                loginException = xle;
            }
            catch (SharedCoreException slce)
            {
                Logger.Info(DEBUG_TAG, $"LoginRequest failed with SharedCoreException: {slce}");
                loginException = slce;
            }
            catch (Exception e)
            {
                // Any unexpected exception is wrapped as TellaRenException Unknown, so callers
                // only ever see the three typed exception families.
                Logger.Info(DEBUG_TAG, $"LoginRequest failed with Exception: {e}");
                // The original exception is passed into the wrapper, so its details stay available
                // to callers.
                loginException = new TellaRenException(TellaRenErrorCode.Unknown, e);
            }

            // Cleanup runs outside the catch blocks, so unauthorization is awaited once for all
            // failure types before the rethrow.
            if (loginException != null)
            {
                // Authorization is revoked on any failure, so a partial login never leaves the
                // resource authorized.
                await Core.AssistedLivingManager.Authorization.UnauthorizeResource();
                throw loginException;
            }

            // The app-version report is built only after a successful login. It reads DeviceId and
            // AppVersion from the core settings and stamps it with the current UTC time.
            var updatedPhoneRequest = new CreateReportRequest(
                new DalviDex.AssistedLiving.Model.Reports.AppVersionReport
                {
                    DeviceId = Core.Settings.GetCoreSetting<string>(SharedSettingTypes.DeviceId),
                    Version = Core.Settings.GetCoreSetting<string>(SharedSettingTypes.AppVersion),
                    UpdatedAt = TimeManager.GetTimeUTC()
                })
            {
                // The report uses this request's token, the same one passed to authentication and
                // the module requests.
                Token = Token
            };
            updatedPhoneRequest.SetExecutingCore(Core);
            // The report is not awaited, so the login returns without waiting for the report to
            // finish.
            updatedPhoneRequest.Process().ForgetOrThrow();

            // The response carries whatever PerformAuthentication set in IsLoggedInOnline, plus
            // the locksmith flag.
            return response;
        }

        /// <summary>
        /// Returns at once unless digital key management is permitted, so nothing, not even
        /// schedule loading, happens without that permission.
        /// </summary>
        private async Task ConfigureDigitalKey()
        {
            // With the permission off, the workspace initialization and the LoadLockAccessSchedule
            // call at the end are skipped too.
            if (!Core.DigitalKeyManager.Authorization.Permissions.IsDigitalKeyManagementEnabled)
                return;

            // Uses the assisted living workspace, initialized before any lock data is fetched.
            await Core.AssistedLivingManager.CurrentWorkspace.Initialize();
            
            //Check ble state
            Core.NativeImplementations.IsBluetoothEnabled();

            // With online functionality off, only the workspace initialization and the local
            // schedule load run.
            if (EnableOnlineFunctionallityDuringLogin)
            {
                UpdateStatus(SharedResource.TextDownloadingLockStatus);

                // Requests a battery status update for locks, checking for the Critical level. It
                // is awaited outside the try block, so its failure fails the login.
                var batteryStatusRequest = new UpdateLockBatteryStatusRequest
                {
                    Token = Token,
                    BatteryStatusToCheckFor = BatteryStatus.Critical
                };
                batteryStatusRequest.SetExecutingCore(Core);
                await batteryStatusRequest.Process();

                UpdateStatus(SharedResource.TextDownloadingLockAccessSchedules);

                // Schedule sync is also outside the try block, so a sync failure fails the whole
                // login.
                await Core.DigitalKeyManager.Cache.SyncLockAccessSchedules();

                // Only the firmware downloads are guarded. A SharedCoreException with any error
                // code is swallowed here, but only a lost connection is logged.
                try
                {
                    // Critical firmware is downloaded when either of the two critical-upgrade
                    // permissions is set.
                    if (Core.DigitalKeyManager.Authorization.Permissions.EnableCriticalFirmwareUpgradeHarald
                        || Core.DigitalKeyManager.Authorization.Permissions.EnableCriticalFirmwareUpgradeTyra)
                    {
                        UpdateStatus(SharedResource.TextDownloadingLockUpgrades);

                        var downloadFirmwaresRequest = new DownloadCriticalFirmwaresRequest();
                        downloadFirmwaresRequest.SetExecutingCore(Core);
                        await downloadFirmwaresRequest.Process();
                    }

                    // This download is gated by a core setting, not by a permission, and is
                    // independent of the other two downloads.
                    if (Core.Settings.GetCoreSetting<bool>(DigitalKeySettingTypes.B3fotaEnabled))
                    {
                        UpdateStatus(SharedResource.TextDownloadingLockUpgrades);

                        var downloadFirmwaresRequest = new DownloadB3FotaFirmwaresRequest();
                        downloadFirmwaresRequest.SetExecutingCore(Core);
                        await downloadFirmwaresRequest.Process();
                    }

                    // Locksmiths also fetch firmware metadata. All three downloads can run in one
                    // login.
                    if (Core.DigitalKeyManager.Authorization.Permissions.IsLocksmithEnabled)
                    {
                        UpdateStatus(SharedResource.TextDownloadingLockUpgrades);

                        var downloadFirmwaresRequest = new DownloadFirmwaresMetaDataRequest();
                        downloadFirmwaresRequest.SetExecutingCore(Core);
                        await downloadFirmwaresRequest.Process();
                    }
                }
                catch (SharedCoreException sce)
                {
                    // Other error codes fall through this check and are swallowed without a log
                    // entry.
                    if (sce.GetEnumErrorCode() == SharedCoreErrorCode.UnableToExecuteSingleRequestBecauseConnectionStatusNotOk)
                    {
                        Logger.Warn(DEBUG_TAG, "Failed to download firmwares due to no server contact");
                    }
                }
            }
            else
            {
                Logger.Info(DEBUG_TAG, $"Wont update lock BatteryStatus and Firmwares since EnableOnlineFunctionallityDuringLogin = {EnableOnlineFunctionallityDuringLogin}");
            }

            // Runs in both online and offline modes, so schedules stored locally are loaded even
            // without server contact.
            await Core.DigitalKeyManager.CurrentWorkspace.LoadLockAccessSchedule();
        }

        private async Task ConfigureClientMessages()
        {
            // Both conditions must hold. In every other case the method only logs and downloads
            // nothing.
            if (EnableOnlineFunctionallityDuringLogin &&
                Core.AssistedLivingManager.Authorization.Permissions.EnableClientMessages)
            {
                UpdateStatus(SharedResource.TextDownloadingClientMessages);

                try
                {
                    // The connection status is asked for with true, and only a state of Ok
                    // triggers the client message sync.
                    var validConnection = await Core.ConnectionStatus
                        .GetConnectionStatus<ServerConnection>(true);

                    if (validConnection == ServerConnectionState.Ok)
                    {
                        await Core.AssistedLivingManager.Cache.SynchronizeClientMessages();
                    }
                    else
                    {
                        Logger.Info(DEBUG_TAG, "Unable to contact server, unable download Client Message");
                    }
                }
                catch (TellaRenException we)
                {
                    // Only TellaRenException is caught here. Any other exception from the sync
                    // escapes and fails the login.
                    Logger.Error(DEBUG_TAG, $"Execption while downloading Client Messages: {we}", we);
                }
            }
            else
            {
                Logger.Info(DEBUG_TAG, $"Wont load Planned Workshift since EnableOnlineFunctionallityDuringLogin = {EnableOnlineFunctionallityDuringLogin}");
            }
        }

        #region Helpers
        /// <summary>
        /// Three permissions can enable this step, including the personal assistance one, and any
        /// one of them is enough.
        /// </summary>
        private async Task ConfigureTimeAndAttendance()
        {
            if (Core.TimeAndAttendance.Authorization.Permissions.IsTimeAndAttendanceEnabled
                || Core.TimeAndAttendance.Authorization.Permissions.IsPlannedTimeAndAttendanceEnabled
                || Core.PersonalAssistanceManager.Authorization.Permissions.IsPersonalAssistanceEnabled)
            {
                // The workspace is initialized before any planned shifts are synced or the ongoing
                // shift is loaded.
                await Core.TimeAndAttendance.CurrentWorkspace.Initialize();

                // Planned workshifts are downloaded only when online functionality is on and
                // planned time and attendance is permitted.
                if (EnableOnlineFunctionallityDuringLogin
                    && Core.TimeAndAttendance.Authorization.Permissions.IsPlannedTimeAndAttendanceEnabled)
                {
                    UpdateStatus(SharedResource.TextGettingPlanningFromServer);

                    try
                    {
                        //check online status
                        var validConnection = await Core.ConnectionStatus
                            .GetConnectionStatus<ServerConnection>(true);
                        // With any state other than Ok, the download is skipped and the login goes
                        // on with the shifts already stored locally.
                        if (validConnection == ServerConnectionState.Ok)
                        {
                            await Core.TimeAndAttendance.Cache.SyncPlannedWorkshifts();
                        }
                        else
                        {
                            Logger.Info(DEBUG_TAG, "Unable to contact server, unable Download Planned workshifts");
                        }
                    }
                    catch (TellaRenException we)
                    {
                        // Only TellaRenException is caught. Other exception types from the sync
                        // fail the login.
                        Logger.Error(DEBUG_TAG, $"Execption while downloading planned workshifts: {we}", we);
                    }
                }
                else
                {
                    Logger.Info(DEBUG_TAG, $"Wont load Planned Workshift since EnableOnlineFunctionallityDuringLogin = {EnableOnlineFunctionallityDuringLogin}");
                }

                // The ongoing workshift is loaded whenever this block runs, whether or not the
                // planned download happened.
                UpdateStatus(SharedResource.TextLoadingCurrentWorkshift);

                //load current workshift or create a new one in the
                //local database and memory cache
                await Core.TimeAndAttendance.CurrentWorkspace.LoadOngoingWorkshift();
            }
        }

        private async Task ConfigurePushNotifications()
        {
            // Offline logins return before any permission or connection check.
            if (!EnableOnlineFunctionallityDuringLogin)
            {
                Logger.Info(DEBUG_TAG, $"Wont load enable push since EnableOnlineFunctionallityDuringLogin = {EnableOnlineFunctionallityDuringLogin}");
                return;
            }

            // Either the assisted living or the time and attendance permission is enough to
            // register for notifications.
            bool shouldUpdatePushRegistration = 
                Core.AssistedLivingManager.Authorization.Permissions.EnablePushNotifications ||
                Core.TimeAndAttendance.Authorization.Permissions.EnablePushNotifications;

            if (shouldUpdatePushRegistration)
            {
                // Registration runs only when the server state is Ok. Otherwise it is skipped with
                // a log entry and the login goes on.
                var validConnection = await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true);
                if (validConnection == ServerConnectionState.Ok)
                {
                    await Core.AssistedLivingManager.NotificationManager.RegisterForNotification();
                }
                else
                {
                    Logger.Info(DEBUG_TAG, "Unable to contact server, unable to register for Push Notifications");
                }
            }
            else
            {
                Logger.Info(DEBUG_TAG, $"Wont load enable push since EnableOnlineFunctionallityDuringLogin = {EnableOnlineFunctionallityDuringLogin}");
            }
        }

        /// <summary>
        /// Every exception from both refresh requests is caught and logged, so communication setup
        /// never fails a login.
        /// </summary>
        private async Task ConfigureCommunication()
        {
            if (Core.CommunicationManager.Authorization.Permissions.EnableConversations)
            {
                try
                {
                    // The minimum time since the last refresh is set to zero, so this request is
                    // not limited by how recently the last refresh ran.
                    var refreshOnlineResourcesRequest = new DalviDex.AssistedLiving.Communication.Request.RefreshOnlineResourcesRequest
                    {
                        Token = Token,
                        MinTimeSinceLastRefreshRequest = new TimeSpan(0)
                    };
                    refreshOnlineResourcesRequest.SetExecutingCore(Core);

                    // Because of short-circuiting, the connection status is not queried when
                    // online functionality is off. In either case the request still runs, with
                    // RefreshFromBackend set to false.
                    if (!EnableOnlineFunctionallityDuringLogin
                       || await Core.ConnectionStatus
                            .GetConnectionStatus<ServerConnection>(true) != ServerConnectionState.Ok)
                    {
                        refreshOnlineResourcesRequest.RefreshFromBackend = false;
                    }

                    // The request is processed even when offline, with RefreshFromBackend set to
                    // false in that case.
                    await refreshOnlineResourcesRequest.Process();
                    
                }
                catch (Exception e)
                {
                    Logger.Error(DEBUG_TAG, $"Execption while refreshing OnlineResources: {e}", e);
                }
            }

            // This is checked on its own, so administration messages refresh even when
            // conversations are disabled.
            if (Core.CommunicationManager.Authorization.Permissions.EnableAdministrationMessages)
            {
                try
                {
                    // RefreshAll is set to true, and the minimum time since the last refresh is
                    // zero, as for online resources.
                    var refreshAdministrationMessagesRequest = new DalviDex.AssistedLiving.Communication.Request.RefreshAdministrationMessagesRequest
                    {
                        Token = Token,
                        RefreshAll = true,
                        MinTimeSinceLastRefreshRequest = new TimeSpan(0)
                    };
                    refreshAdministrationMessagesRequest.SetExecutingCore(Core);

                    if (!EnableOnlineFunctionallityDuringLogin
                       || await Core.ConnectionStatus
                            .GetConnectionStatus<ServerConnection>(true) != ServerConnectionState.Ok)
                    {
                        // Same offline rule as for online resources: the request runs but is not
                        // told to refresh from the backend.
                        refreshAdministrationMessagesRequest.RefreshFromBackend = false;
                    }

                    await refreshAdministrationMessagesRequest.Process();
                }
                catch (Exception e)
                {
                    Logger.Error(DEBUG_TAG, $"Execption while refreshing AdministrationMessages: {e}", e);
                }
            }
        }
        #endregion Helpers

        /// <summary>
        /// Refreshes the cache if needed.
        /// </summary>
        /// <returns>
        /// Returns true if cache is valid or was just refreshed, otherwise false
        /// </returns>
        protected async Task<bool> RefreshCache()
        {
            // Validity is read once, and later branches decide between failing and returning false
            // based on it.
            bool validCache = Core.AssistedLivingManager.Cache.IsCacheValid();

            // Example: with a valid cache and no forced refresh, the method returns true without
            // contacting the server.
            if (validCache && !ForceRefreshDataCache)
            {
                return true;
            }

            // When the cache is invalid or a refresh is forced, but RefreshDataCache is false, the
            // login fails even if the cache was valid.
            if (!RefreshDataCache)
            {
                throw new SharedCoreException(SharedCoreErrorCode.NotPossibleToPerformLoginWithoutSuccessfulCacheDownload);
            }

            //check online status
            var validConnection = await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true);
            // Without server contact, an invalid cache makes the login fail, while a valid cache
            // returns false and lets the login continue on stale data.
            if (validConnection != ServerConnectionState.Ok)
            {
                Logger.Debug(DEBUG_TAG, "Unable to contact server, unable to update DataCache");
                if (!validCache)
                {
                    throw new SharedCoreException(SharedCoreErrorCode.UnableToExecuteSingleRequestBecauseConnectionStatusNotOk);
                }
                return false;
            }

            try
            {
                // The synchronizing status is cleared by the finally block on every exit from this
                // try block.
                UpdateStatus(SharedResource.CoreStatusSynchronizing);
                bool success = await Core.AssistedLivingManager.Cache.SynchronizeCache();

                // This throw is caught by the handler below: with a valid cache it is logged and
                // false is returned, and with an invalid cache it is rethrown.
                if (!success)
                {
                    throw new SharedCoreException(SharedCoreErrorCode.NotPossibleToPerformLoginWithoutSuccessfulCacheDownload);
                }

                // Only reached when the sync succeeded, so this always returns true.
                return success;
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, $"Exception during Syncronization of BasicData. Exception {e}", e);

                // Example: a forced refresh over a valid cache that fails to sync is logged, and
                // the method returns false. The same failure with an invalid cache propagates.
                if (!validCache)
                {
                    throw;
                }
            }
            finally
            {
                // Runs on every exit from the try block, including the rethrow, so the
                // synchronizing status is always cleared.
                UpdateStatus(string.Empty);
            }
            // Reached only after a failed sync that was swallowed because the cache was valid.
            return false;
        }

        /// <summary>
        /// Performs the authentication.
        /// </summary>
        protected internal abstract Task PerformAuthentication(LoginResponse loginResponse);

        #endregion Methods
    }
}
