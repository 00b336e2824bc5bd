using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.Request;
using TellaRen.Response;

namespace TellaRen.Request
{
    /// <summary>
    /// Sent when the app comes back to the foreground, also on a cold start before init: the core
    /// no longer counts as sleeping, and a logged-in user whose screen-lock delay has passed gets
    /// the screen lock.
    /// </summary>
    public class ResumeFromSuspensionRequest : AbstractCoreRequest<ResumeFromSuspensionResponse, RenritoPhoneCoreApi>
    {
        private const string DEBUG_TAG = "ResumeFromSuspensionRequest";

        protected override async Task<ResumeFromSuspensionResponse> ProcessRequest()
        {
            Logger.Info(DEBUG_TAG, $"App resumed, suspended since {Core.EnteredSleepAt}");

            Core.IsInSleep = false;
            Core.EnteredSleepAt = null;

            if (Core.InitCompleted && Core.LoginCompleted && Core.ShouldApplicationLockBeActive())
            {
                await Core.ActivateScreenLockInternal();
            }

            return new ResumeFromSuspensionResponse();
        }
    }
}
