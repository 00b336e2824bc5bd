using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Time;
using TellaRen.Response;

namespace TellaRen.Request
{
    /// <summary>
    /// Sent when the app leaves the foreground (the UI going to sleep, or the partner app taking
    /// over after an integration login): the core is marked as sleeping from now on, unless it
    /// already is.
    /// </summary>
    public class PrepareForSuspensionRequest : AbstractInitializedRequest<PrepareForSuspensionResponse, RenritoPhoneCoreApi>
    {
        private const string DEBUG_TAG = "PrepareForSuspensionRequest";

        protected override Task<PrepareForSuspensionResponse> ProcessRequest()
        {
            if (Core.EnteredSleepAt == null)
            {
                Core.EnteredSleepAt = TimeManager.GetUnverifiedTimeLocal();
            }
            Core.IsInSleep = true;

            Logger.Info(DEBUG_TAG, $"App suspended at {Core.EnteredSleepAt}");

            return Task.FromResult(new PrepareForSuspensionResponse());
        }
    }
}
