/*
 * Authenticates a SITHS two-factor session by sending the user to an external app and waiting for
 * that app to call back into the core. PerformAuthentication asks the server to begin a session
 * with an encoded callback URL and registers a core blocker under a fixed token. It then opens the
 * returned redirect URL and blocks until the blocker fires or the timeout lapses. Only after a
 * callback does it ask the server to complete the login for the same session ID.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Response;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore;
using System.Collections.Generic;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Server.Response;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Settings;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Response;

namespace DalviDex.AssistedLiving.Request
{

    public class AuthenticateSithsSessionRequest : AbstractAuthenticateTwoFactorSessionRequest<IAssistedLivingSupportedCore>
    {

        private readonly string DEBUG_TAG = "AuthenticateSithsSessionRequest";

        /// <summary>
        /// The token is embedded in the callback URL and is also the key the core blocker is
        /// registered and unregistered under, so both uses must stay the same value.
        /// </summary>
        public static string CORE_BLOCKER_TOKEN = "Muffins";

        /// <summary>
        /// Starts unsignalled, and the blocker callback is the only thing that sets it; the wait
        /// then resets it automatically.
        /// </summary>
        private readonly AutoResetEvent AuthenticationFinished = new AutoResetEvent(false);

        public bool IsSoft { get; set; }


        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            // Passing true asks for a fresh status check; the flow needs live server calls, so any
            // state other than Online fails early.
            ServerConnectionState state = await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true);
            if (state != ServerConnectionState.Online)
                throw new SharedCoreException(SharedCoreErrorCode.CloudUsernameAndPasswordRequired);
        }


        protected override async Task<AuthenticateTwoFactorSessionResponse> PerformAuthentication()
        {
            Logger.Info(DEBUG_TAG, "Performing SITHS authentication : soft = " + IsSoft);

            // The dictionary passed by the callback is ignored; reaching this method at all is
            // what counts as the external app having finished.
            void CoreblockerMethod(Dictionary<string, string>? e) 
            {
                Logger.Debug(DEBUG_TAG, "Release SITHS authentication");
                AuthenticationFinished.Set();
            }

            string callbackUrl = "dalvidex://callback?token=" + CORE_BLOCKER_TOKEN;
            callbackUrl = callbackUrl.Replace("?", "%3f");
            callbackUrl = callbackUrl.Replace("=", "%3d");
            callbackUrl = callbackUrl.Replace("/", "%2f");
            callbackUrl = callbackUrl.Replace(":", "%3a");

            Logger.Debug(DEBUG_TAG, "Beginning Siths-session with callback URL: " + callbackUrl);
            JSONSithsBeginSessionResponse begunSessionData = await Core.AssistedLivingManager.Server.SithsBeginSession(callbackUrl, IsSoft);
            Logger.Debug(DEBUG_TAG, "Session begun with redirect URL: " + begunSessionData.RedirectUrl + ", and session ID: " + begunSessionData.SessionId.MaskWithStars());

            // Registered before the app is opened, so a callback cannot arrive while no handler
            // exists.
            Core.Coreblockers.RegisterCoreBlocker(CORE_BLOCKER_TOKEN, CoreblockerMethod);
            OpenAppRequest openAppRequest = new OpenAppRequest()
            {
                Token = Core.Settings.GetCoreSetting<string>(SharedSettingTypes.CoreToken),
                Uri = begunSessionData.RedirectUrl
            };
            openAppRequest.SetExecutingCore(Core);
            NativeResourcesResponse res = await openAppRequest.Process();

            // Whether the app could be opened is all that is checked here, and the error code
            // depends on IsSoft.
            if (!res.URLOpenedSuccessfully)
                throw new AssistedLivingException(IsSoft ? AssistedLivingErrorCode.AuthenticationCancelledAndroidOpen : AssistedLivingErrorCode.AuthenticationCancelledMobileOpen);

            Logger.Debug(DEBUG_TAG, "Awaiting authenticaftion in 3rd party app with timeout: " + AuthenticationTimeout);
            // WaitOne returns true when signalled, so the negation means a timeout; Task.Run keeps
            // the blocking wait off the calling thread.
            bool timeOutReached = await Task.Run(() => !AuthenticationFinished.WaitOne(AuthenticationTimeout));
            Logger.Debug(DEBUG_TAG, "3rd party SITHS authentication done (timeout = " + timeOutReached + ")");
            // On this path the blocker is removed whether the callback arrived or the wait timed
            // out.
            Core.Coreblockers.UnregisterCoreblocker(CORE_BLOCKER_TOKEN);

            if (!timeOutReached)
            {
                Logger.Debug(DEBUG_TAG, "No timeout -- Proceeding with SITHS authentication...");
                // The session ID from the begin step ties this login to the approval made in the
                // external app.
                JSONSithsLoginResponse response = await Core.AssistedLivingManager.Server.SithsLogin(begunSessionData.SessionId, IsSoft);

                return new AuthenticateTwoFactorSessionResponse()
                {
                    DataEncryptionKey = response.DataEncryptionKey,
                    SessionToken = response.SessionToken,
                    ResourceId = response.ResourceId,
                    SessionId = begunSessionData.SessionId,
                    MustChangePassword = false
                };
            }

            // Reached only on timeout, which is reported as the user cancelling two-factor.
            throw new SharedCoreException(SharedCoreErrorCode.TwofactorCancelled);
        }
    }
}
