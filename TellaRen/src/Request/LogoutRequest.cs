using System.Threading.Tasks;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using SharedCore.Logging;
using TellaRen.Response;

namespace TellaRen.Request
{
    /// <summary>
    /// Logs the current resource out of the app: the session-invalid subscriptions made by the
    /// login are dropped, the resource is logged out of the backend (or an offline logout report
    /// is queued) and unauthorized, and the core no longer counts as logged in.
    /// </summary>
    public class LogoutRequest : AbstractLoggedInRequest<LogoutResponse, IModuleSupportedCore>
    {
        private const string DEBUG_TAG = "LogoutRequest";

        public string LogoutReason { get; set; } = string.Empty;

        protected override async Task<LogoutResponse> ProcessRequest()
        {
            Logger.Info(DEBUG_TAG, $"Logout of resource {Core.AssistedLivingManager.Authorization.CurrentUserId}, reason: {LogoutReason}");

            Core.UnsubscribeToSessionInvalid();
            Core.LoginCompleted = false;

            var unauthenticateRequest = new UnauthenticateRequest
            {
                LogoutReason = LogoutReason,
                Token = Token
            };
            unauthenticateRequest.SetExecutingCore(Core);
            await unauthenticateRequest.Process();

            return new LogoutResponse();
        }
    }
}
