using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Response;
using SharedCore.Server;
using SharedCore.Settings;

namespace SharedCore.Request
{
    /// <summary>
    /// SAML single sign-on. The session starts at the InitiateSamlSsoUrl setting with a callback
    /// URL "{appScheme}://callback?token={core blocker token}"; SessionStartedEvent hands that
    /// address to the UI, which shows the identity provider page (SamlLoginPage). The provider
    /// ends on the callback URL with the SAML token in its "samlToken" parameter, and the UI passes
    /// the URL to ParseInterAppCommUrlRequest, which releases the core blocker. The token is then
    /// exchanged with the server through FinalizeSamlServerAuthentication.
    /// </summary>
    public abstract class AbstractAuthenticateSamlSessionRequest : AbstractAuthenticateTwoFactorSessionRequest<ISharedCore>
    {
        private const string DEBUG_TAG = "AbstractAuthenticateSamlSessionRequest";
        private const string CALLBACK_PARAMETER = "callback";
        private const string SAML_TOKEN_PARAMETER = "samlToken";

        public delegate void SessionStarted(string serviceProviderUrl);
        public event SessionStarted SessionStartedEvent;

        /// <summary>
        /// Raised when the sign-in at the identity provider has ended; thirdPartySuccess tells
        /// whether a SAML token came back. The request waits for every handler.
        /// </summary>
        public delegate Task AsyncEventHandler(object sender, bool thirdPartySuccess);
        public event AsyncEventHandler SessionStoppedEvent;

        public class FinalizeSamlServerAuthenticationResponse
        {
            public string ResourceId { get; set; } = string.Empty;

            public string SessionToken { get; set; } = string.Empty;

            public string DataEncryptionKey { get; set; } = string.Empty;
        }

        /// <summary>
        /// Exchanges the SAML token for a session on the server.
        /// </summary>
        public Func<string, Task<FinalizeSamlServerAuthenticationResponse>> FinalizeSamlServerAuthentication { get; set; }

        private readonly string AppScheme;

        protected AbstractAuthenticateSamlSessionRequest(string appScheme)
        {
            AppScheme = appScheme;
        }

        /// <summary>
        /// The connection state of the server that finalizes the sign-in.
        /// </summary>
        protected abstract Task<ServerConnectionState> VerifyServerContact();

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            ServerConnectionState serverConnectionState = await VerifyServerContact();
            if (serverConnectionState != ServerConnectionState.Online)
            {
                throw new SharedCoreException(SharedCoreErrorCode.LoginOnlineIsRequired);
            }
        }

        protected override async Task<AuthenticateTwoFactorSessionResponse> PerformAuthentication()
        {
            string initiateSsoUrl = Core.Settings.GetCoreSetting<string>(SharedSettingTypes.InitiateSamlSsoUrl);
            if (string.IsNullOrWhiteSpace(initiateSsoUrl))
            {
                throw new SharedCoreException(SharedCoreErrorCode.MissingServiceProviderUrl);
            }

            string coreBlockerToken = Guid.NewGuid().ToString("N");
            string callbackUrl = $"{AppScheme}://callback?token={coreBlockerToken}";
            string serviceProviderUrl = initiateSsoUrl + (initiateSsoUrl.Contains("?") ? "&" : "?")
                + CALLBACK_PARAMETER + "=" + Uri.EscapeDataString(callbackUrl);

            TaskCompletionSource<string> samlToken = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

            void CoreBlockerReleased(Dictionary<string, string> parameters)
            {
                // Query values reach the core blocker still URL-encoded.
                string token = null;
                parameters?.TryGetValue(SAML_TOKEN_PARAMETER, out token);
                samlToken.TrySetResult(string.IsNullOrEmpty(token) ? string.Empty : Uri.UnescapeDataString(token));
            }

            Core.Coreblockers.RegisterCoreBlocker(coreBlockerToken, CoreBlockerReleased);
            bool thirdPartySuccess = false;
            try
            {
                Logger.Debug(DEBUG_TAG, "SAML session started, waiting " + AuthenticationTimeout + " for the identity provider");
                SessionStartedEvent?.Invoke(serviceProviderUrl);

                Task finished = await Task.WhenAny(samlToken.Task, Task.Delay(AuthenticationTimeout));
                thirdPartySuccess = finished == samlToken.Task && !string.IsNullOrEmpty(samlToken.Task.Result);
            }
            finally
            {
                Core.Coreblockers.UnregisterCoreblocker(coreBlockerToken);

                if (SessionStoppedEvent != null)
                {
                    await Task.WhenAll(SessionStoppedEvent.GetInvocationList()
                        .Cast<AsyncEventHandler>()
                        .Select(handler => handler(this, thirdPartySuccess) ?? Task.CompletedTask));
                }
            }

            if (!samlToken.Task.IsCompleted)
            {
                Logger.Info(DEBUG_TAG, "No SAML token within " + AuthenticationTimeout);
                throw new SharedCoreException(SharedCoreErrorCode.ThirdPartyAuthenticationTimeout);
            }

            if (!thirdPartySuccess)
            {
                Logger.Info(DEBUG_TAG, "The SAML callback carried no token");
                throw new SharedCoreException(SharedCoreErrorCode.TokenIsInvalid);
            }

            Logger.Debug(DEBUG_TAG, "SAML token received, finalizing the session on the server");
            FinalizeSamlServerAuthenticationResponse finalized = await FinalizeSamlServerAuthentication(samlToken.Task.Result);

            return new AuthenticateTwoFactorSessionResponse
            {
                DataEncryptionKey = finalized.DataEncryptionKey,
                SessionToken = finalized.SessionToken,
                ResourceId = finalized.ResourceId,
                SessionId = samlToken.Task.Result,
                MustChangePassword = false
            };
        }
    }
}
