using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Notifications.Request;
using SharedCore.Notifications.Response;
using DalviDex.AssistedLiving.TimeAndAttendance.Notifications.MessageContent;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Request.Push
{
    /// <summary>
    /// Handles the push telling that a planned workshift changed: the change is queued on the
    /// workspace, which shows a local notification when it concerns the active workshift.
    /// </summary>
    public class PlannedWorkshiftUpdatedPushRequest : AbstractIncommingPushRequest<ITimeAndAttendanceSupportedCore>
    {
        private const string DEBUG_TAG = "PlannedWorkshiftUpdatedPushRequest";

        protected override Task<IncomingPushResponse> ProcessRequest()
        {
            var updatedPlannedWorkshift = JsonHelper.DeserializeObject<JsonPlannedWorkshiftUpdatedMessage>(Message);

            Logger.Debug(DEBUG_TAG, $"PlannedWorkshift {updatedPlannedWorkshift.PlannedWorkshiftId} was changed");

            Core.TimeAndAttendance.CurrentWorkspace.AddPendingWorkshiftChange(updatedPlannedWorkshift);

            return Task.FromResult(new IncomingPushResponse());
        }
    }
}
