/*
 * Runs an online SAML login and turns it into a logged-in local resource. The constructor sets
 * cache ages and requires an online login, and VerifyPreconditions rejects any server state other
 * than online. PerformLogin builds an inner SAML session request whose callback trades the SAML
 * token for a resource id, session token and data encryption key from the server. While that
 * request runs, its start and stop events are passed on to this class's own events. After a
 * response arrives, the session is stored, the resource is looked up in the local model with at
 * most one basic-data sync, and the post-login actions run.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Server.Response;

using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Response;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Settings.Model;

using SharedResources.Resources;


namespace DalviDex.AssistedLiving.Request
{
    public class SamlAuthenticationRequest : AbstractAuthenticateRequest
    {
        /// <summary>
        /// Tag passed to every Logger call in this class.
        /// </summary>
        private readonly string DEBUG_TAG = "SamlLoginRequest";

        /// <summary>
        /// Listeners receive the service provider URL and the fixed callback string "dalvidex",
        /// which matches the appScheme given to the inner request.
        /// </summary>
        public delegate void AuthenticationStarted(string serviceProviderUrl, string callback);
        public event AuthenticationStarted AuthenticationStartedEvent;

        /// <summary>
        /// Invoking a multicast Task-returning delegate yields only the last subscriber's Task, so
        /// with several handlers only the last one is awaited.
        /// </summary>
        public delegate Task LoginStopped(object sender, bool thirdPartySucess);
        public event LoginStopped AuthenticationStoppedEvent;

        private readonly AutoResetEvent AuthenticationFinished = new AutoResetEvent(false);

        /// <summary>
        /// Read once when PerformLogin builds the inner request, so a change made after that call
        /// has started has no effect; the default is 120 seconds.
        /// </summary>
        public TimeSpan SamlTimeout { get; set; } = TimeSpan.FromSeconds(120);


        public SamlAuthenticationRequest() : base()
        {
            // force an online login because we will (!) modify the resources
            // db object on a "first time saml login" or after a "reset"
            RefreshDataCache = false;
            MaxDataCacheAgeHours = 48;

            // don't sync updated rights too close together
            RefreshAccessCache = false;
            MaxAccessCacheAgeHours = 24;

            // This flag and the connection check in VerifyPreconditions both keep the SAML flow
            // from running offline.
            OnlineLoginRequired = true;
        }


        protected override async Task VerifyPreconditions()
        {
            // Base checks run first, so their exceptions take precedence over the online check.
            await base.VerifyPreconditions();

            // SAML requires online connection ...
            ServerConnectionState serverConnectionState =
                await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true);

            // Any state other than Online aborts here, before any SAML traffic starts.
            if (serverConnectionState != ServerConnectionState.Online)
                throw new AssistedLivingException(AssistedLivingErrorCode.LoginOnlineIsRequiredForSaml);
        }

        internal override async Task<Resource> PerformLogin(AuthenticateResponse response)
        {
            Logger.Debug(DEBUG_TAG, "Performing login");

            UpdateStatus(SharedResource.Authenticating);

            // CurrentResourceId is empty because the user is only known after the server has
            // answered.
            var authenticationRequest = new AuthenticateAssistedLivingSamlSessionRequest(
                appScheme: "dalvidex")
            {
                Token = Core.Settings.GetCoreSetting<string>(SharedSettingTypes.CoreToken),
                CurrentResourceId = string.Empty,

                FinalizeSamlServerAuthentication = async (samlToken) =>
                {
                    // !!! THIS IS CALLED WITHOUT A SESSION-TOKEN !!!

                    JSONSamlLoginResponse samlResponse = await Core.AssistedLivingManager.Server.SamlLogin(
                        samlToken: samlToken);

                    // Copies the server's fields into the shape the inner request expects, so the
                    // request can finish with a session token and encryption key.
                    return new AbstractAuthenticateSamlSessionRequest.FinalizeSamlServerAuthenticationResponse
                    {
                        ResourceId = samlResponse.ResourceId,
                        SessionToken = samlResponse.SessionToken,
                        DataEncryptionKey = samlResponse.DataEncryptionKey
                    };
                },
                AuthenticationTimeout = SamlTimeout
            };

            // The core must be set before Process is called.
            authenticationRequest.SetExecutingCore(Core);

            AuthenticateTwoFactorSessionResponse authenticationResponse;

            try
            {
                // Handlers are attached before Process so that events raised during processing
                // reach this class's listeners.
                authenticationRequest.SessionStartedEvent +=
                    new AbstractAuthenticateSamlSessionRequest.SessionStarted(AuthenticationRequest_SessionStartedEvent);
                authenticationRequest.SessionStoppedEvent +=
                    new AbstractAuthenticateSamlSessionRequest.AsyncEventHandler(AuthenticationRequest_SessionStoppedEvent);

                authenticationResponse = await authenticationRequest.Process();
            }
            catch (Exception eSaml)
            {
                // The error is logged and rethrown; the finally block still detaches both
                // handlers.
                Logger.Error(DEBUG_TAG, "SAML login failed!", eSaml);

                throw eSaml;
            }
            finally
            {
                // Removing works with new delegate instances because delegates compare equal when
                // target and method match.
                authenticationRequest.SessionStartedEvent -=
                    new AbstractAuthenticateSamlSessionRequest.SessionStarted(AuthenticationRequest_SessionStartedEvent);
                authenticationRequest.SessionStoppedEvent -=
                    new AbstractAuthenticateSamlSessionRequest.AsyncEventHandler(AuthenticationRequest_SessionStoppedEvent);
            }

            // A null response falls through to the UserOrPasswordInvalid throw at the end.
            if (authenticationResponse != null)
            {
                Logger.Debug(DEBUG_TAG, "We got a response!");

                // The session token and key are stored and the cache refreshed before the resource
                // lookup that depends on them.
                await PerformCommonPostOnlineLoginActions(
                    sessionToken: authenticationResponse.SessionToken,
                    dataEncryptionKey: authenticationResponse.DataEncryptionKey);

                // now we can be sure that the cache is up to date
                Logger.Debug(DEBUG_TAG, "Matching resource with new cache...");

                UpdateStatus(SharedResource.CoreStatusAuthenticatingUser);
                Resource loggedInResource = await Core.AssistedLivingManager.Model.GetResourceByObjectId(
                    authenticationResponse.ResourceId);

                // On a first SAML login or after a reset, the resource may be missing from the
                // cache, so one basic-data sync is tried before giving up.
                if (loggedInResource == null)
                {
                    Logger.Debug(DEBUG_TAG, "Failed user verification against existing cache, "
                    + "Syncing BasicData before second login attempt...");

                    UpdateStatus(SharedResource.CoreStatusSynchronizing);
                    // A failed sync is reported to the caller as an invalid user, not as a sync
                    // error.
                    if (false == await RefreshBasicDataCache())
                        throw new SharedCoreException(
                            SharedCoreErrorCode.UserOrPasswordInvalid);

                    Logger.Debug(DEBUG_TAG, "Verifying user against new cache...");

                    UpdateStatus(SharedResource.CoreStatusAuthenticatingUser);
                    loggedInResource = await Core.AssistedLivingManager.Model.GetResourceByObjectId(
                        authenticationResponse.ResourceId);

                    if (loggedInResource == null)
                        throw new SharedCoreException(
                            SharedCoreErrorCode.UserOrPasswordInvalid);
                }

                if (loggedInResource != null)
                {
                    Logger.Debug(DEBUG_TAG,
                        "Valid resource found -- store SAML session-ID in resource for future integration purpose.");

                    // The flag is cleared every time, so a SAML login never leaves it set when the
                    // post-login actions run.
                    loggedInResource.MustChangePassword = false;

                    // The SAML session id is passed as the two-factor token.
                    await PerformCommonPostLoginActions(
                        loggedInResource,
                        authenticationResponse.SessionToken,
                        twoFactorToken: authenticationResponse.SessionId);
                }

                // The response is marked as online only after a resource has been resolved.
                response.IsLoggedInOnline = true;

                return loggedInResource;
            }

            throw new SharedCoreException(
                SharedCoreErrorCode.UserOrPasswordInvalid);
        }

        private void AuthenticationRequest_SessionStartedEvent(string serviceProviderUrl)
        {
            // The callback value passed to listeners is the same "dalvidex" app name used as
            // appScheme.
            this.AuthenticationStartedEvent?.Invoke(serviceProviderUrl, "dalvidex");
        }

        private async Task AuthenticationRequest_SessionStoppedEvent(object sender, bool e)
        {
            // The stop flag is passed on with this object as sender instead of the inner request.
            if (this.AuthenticationStoppedEvent != null)
                await this.AuthenticationStoppedEvent(this, e);
        }
    }
}
