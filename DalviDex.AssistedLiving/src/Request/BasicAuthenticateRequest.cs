/*
 * Authenticates a user by username and password: it may first log in against the server, then
 * matches the credentials against locally cached resources. PerformLogin runs the online step when
 * it is required or requested and stores the returned session data. It then looks the user up in
 * the cache. On a miss it insists on a server connection, logs in online if that has not happened
 * yet, refreshes the basic data cache and checks once more. An online result passes its session
 * token into the post-login actions, while an offline result starts a report of the offline login.
 */
using System.Threading.Tasks;

using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Server;
using SharedCore.Storage;
using SharedCore.Time;

using SharedResources.Resources;

using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Server.Response;

namespace DalviDex.AssistedLiving.Request
{
    public class BasicAuthenticateRequest : AbstractAuthenticateRequest
    {
        /// <summary>
        /// Hides the inherited tag so that log lines from this class carry their own name.
        /// </summary>
        private new readonly string DEBUG_TAG = "BasicLoginRequest";

        /// <summary>
        /// When false, PerformLogin skips the first server login unless OnlineLoginRequired forces
        /// it, and VerifyPreconditions rejects false outright when online login is required.
        /// </summary>
        public new bool ShouldAttemptOnlineLogin { get; set; }
        /// <summary>
        /// When false, CheckLogin accepts a matching login name without comparing password hashes.
        /// </summary>
        internal new bool LoginRequiresPassword { get; set; }

        public string Username { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;


        /// <summary>
        /// Defaults reuse caches younger than 48 hours, attempt an online login and check the
        /// password.
        /// </summary>
        public BasicAuthenticateRequest() : base()
        {
            RefreshDataCache = false;
            MaxDataCacheAgeHours = 48;    // 2 days
            RefreshAccessCache = false;
            MaxAccessCacheAgeHours = 48;      // 2 days

            ShouldAttemptOnlineLogin = true;
            LoginRequiresPassword = true;
        }


        /// <summary>
        /// The base checks run first; this one then fails before any login work if online login is
        /// switched off but required.
        /// </summary>
        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            if (!ShouldAttemptOnlineLogin && OnlineLoginRequired)
                throw new SharedCoreException(SharedCoreErrorCode.LOGIN_ONLINE_REQUIERED_REMOVE_OFFLINE_LOGINDATA, "Online login is requiered due to encrypted database. This is a setting from server. Licenseactivation is requiered to change this.");

        }

        internal override async Task<Resource?> PerformLogin(AuthenticateResponse response)
        {

            Logger.Debug(DEBUG_TAG, "Performing login");

            JSONLoginResponse? serverLoginResponse = null;
            ResourceCollection allUsers;

            UpdateStatus(SharedResource.CoreStatusAuthenticatingUser, false);

            // If the server is unreachable, only a required online login fails here; otherwise
            // login continues against the cache alone.
            if (OnlineLoginRequired || ShouldAttemptOnlineLogin)
            {
                ServerConnectionState serverState = await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true);

                if (serverState == ServerConnectionState.STATUS_AVAILABLE)
                {
                    serverLoginResponse = await Core.AssistedLivingManager.Server.Login(Username, Password);

                    // A null answer from a server reported as available is treated as no server.
                    if (serverLoginResponse == null)
                        throw new SharedCoreException(SharedCoreErrorCode.LOGIN_NO_SERVER);
                }
                else
                {
                    if (OnlineLoginRequired)
                        throw new SharedCoreException(SharedCoreErrorCode.LOGIN_FAILED_ONLINE_CHECK_IN_COLLECTION);

                    Logger.Info(DEBUG_TAG, "No OnlineLogin done, since it is not required and server wasn't available");
                }
            }
            else
                Logger.Debug(DEBUG_TAG, "--> Skipping online login");



            // Save key which might have been created during login
            if (serverLoginResponse != null)
                await PerformCommonPostOnlineLoginActions(serverLoginResponse.SessionToken, serverLoginResponse.DataEncryptionKey);

            // A null result from CheckLogin means no cached resource matched both name and
            // password.
            allUsers = await Core.AssistedLivingManager.Model.GetAllResources();
            Resource? loggedInResource = CheckLogin(allUsers);

            // Might be Offline Login
            if (loggedInResource == null)
            {
                Logger.Debug(DEBUG_TAG, $"Login against cache failed, checking server connection...");

                // Check server connection
                if (await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true) != ServerConnectionState.STATUS_AVAILABLE)
                    throw new SharedCoreException(SharedCoreErrorCode.LOGIN_FOR_NEW_USERS_OFFLINE_REQUIERED);

                // A login attempt against the local cache failed, however because
                // the user might have changed username and changed password, due to a 
                // password reset. Therefor we need to sync with the server and check
                // again.
                if (ShouldAttemptOnlineLogin && serverLoginResponse == null)
                {
                    // This runs only when no online login happened earlier, so the server sees the
                    // credentials before the cache is rebuilt.
                    serverLoginResponse = await Core.AssistedLivingManager.Server.Login(Username, Password);

                    if (serverLoginResponse == null)
                        throw new SharedCoreException(SharedCoreErrorCode.LOGIN_NO_SERVER);
                }


                Logger.Debug(DEBUG_TAG, $"Syncing BasicData before second login attempt...");

                // Sync a second time
                bool res = await RefreshBasicDataCache();

                // A failed refresh aborts instead of checking again against the old cache.
                if (!res)
                    throw new SharedCoreException(SharedCoreErrorCode.LOGIN_NO_SERVER);


                // Try login once again
                Logger.Debug(DEBUG_TAG, $"Verifying user against new cache...");

                UpdateStatus(SharedResource.CoreStatusAuthenticatingUser, false);

                allUsers = await Core.AssistedLivingManager.Model.GetAllResources();
                loggedInResource = CheckLogin(allUsers);

                // This is probably an error...
                if (loggedInResource == null)
                    throw new SharedCoreException(SharedCoreErrorCode.LOGIN_NO_SERVER);

            }


            // Perform Common post login actions
            // -----------------------------------------------------------------
            if (serverLoginResponse != null)
            {
                // Only the online path copies the server's must-change-password flag onto the
                // resource.
                loggedInResource.MustChangePassword = serverLoginResponse.MustChangePassword;
                await PerformCommonPostLoginActions(loggedInResource, serverLoginResponse.SessionToken, string.Empty);
            }
            else
            {
                // No session token exists offline, so empty strings are passed.
                await PerformCommonPostLoginActions(loggedInResource, string.Empty, string.Empty);

                // Need to post a login report later..
                CreateReportRequest report = new CreateReportRequest(new ResourceLoggedInOfflineReport() { ResourceId = loggedInResource.ObjectId, LoggedInAt = TimeManager.GetTimeUTC() })
                {
                    // The report request reuses this request's token.
                    Token = Token
                };
                report.SetExecutingCore(Core);
                // The report's task is not awaited, so the login returns while the report is still
                // being processed.
                report.Process().ForgetOrThrow("PerformLogin");
            }

            // True when either the first or the second attempt produced a server login response.
            response.IsLoggedInOnline = serverLoginResponse != null;

            return loggedInResource;
        }

        /// <summary>
        /// Returns the first resource whose login name equals Username after both are upper-cased,
        /// so "anna" matches "ANNA", and whose stored hash equals Password hashed with that
        /// resource's own salt. A name match with a wrong password does not stop the loop, so later
        /// resources with the same name are still tried. The result is null when nothing passes.
        /// </summary>
        private Resource? CheckLogin(ResourceCollection collection)
        {
            Resource? validatedResource = null;

            foreach (Resource testResource in collection)
            {
                if (testResource.LoginName.ToUpper().Equals(Username.ToUpper()))
                {
                    Logger.Debug(DEBUG_TAG, "Found correct Resource: {0} Moving on to check password");

                    if (LoginRequiresPassword == false || testResource.PasswordValue.Equals(HashHelper.HashPassword(Password, testResource.PasswordSalt)))
                    {
                        Logger.Debug(DEBUG_TAG, "Login successful");

                        validatedResource = testResource;
                        break;
                    }
                }
            }

            return validatedResource;
        }
    }
}
