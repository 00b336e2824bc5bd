using System;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Response;

namespace SharedCore.Request
{
    /// <summary>
    /// A sign-in done outside the app (a smart card app, an identity provider page). It sits
    /// behind the licence gate like the other logins: the caller passes the core token. When
    /// CurrentResourceId is set, the session must have signed in that resource.
    /// </summary>
    public abstract class AbstractAuthenticateTwoFactorSessionRequest<C> : AbstractActivatedLicenseRequest<AuthenticateTwoFactorSessionResponse, C> where C : ISharedCore
    {
        private const string DEBUG_TAG = "AbstractAuthenticateTwoFactorSessionRequest";

        public string CurrentResourceId { get; set; } = string.Empty;

        /// <summary>
        /// How long the sign-in outside the app may take.
        /// </summary>
        public TimeSpan AuthenticationTimeout { get; set; } = TimeSpan.FromSeconds(120);

        protected override async Task<AuthenticateTwoFactorSessionResponse> ProcessRequest()
        {
            AuthenticateTwoFactorSessionResponse response = await PerformAuthentication();

            if (response != null && !string.IsNullOrEmpty(CurrentResourceId) && response.ResourceId != CurrentResourceId)
            {
                Logger.Warn(DEBUG_TAG, "The session signed in another resource than the current one");
                throw new SharedCoreException(SharedCoreErrorCode.ThirdPartyAuthenticationInconsistency);
            }

            return response;
        }

        protected abstract Task<AuthenticateTwoFactorSessionResponse> PerformAuthentication();
    }
}
