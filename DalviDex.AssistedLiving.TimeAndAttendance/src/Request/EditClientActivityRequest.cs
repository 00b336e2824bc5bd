using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.TimeAndAttendance.Exceptions;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Response;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Time;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Request
{
    /// <summary>
    /// Edits an existing ClientActivity
    /// </summary>
    public class EditClientActivityRequest : AbstractEditActivityRequest
    {
        private const string DEBUG_TAG = "EditClientActivityRequest";

        /// <summary>
        /// The ID of the ClientActivity to be edited
        /// </summary>
        public string ClientActivityId { get; set; } = string.Empty;

        /// <summary>
        /// If Scheduled, the time the activity is scheduled to start.
        /// If InProgress, same as StartTime above
        /// If Ended, the (edited) time the activity should start
        /// </summary>
        public DateTime? NewStartTime { get; set; }

        /// <summary>
        /// If Scheduled or InProgress, the time the activity is scheduled to end.
        /// If Ended, the (edited) time the activity should end
        /// </summary>
        public DateTime? NewEndTime { get; set; }

        /// <summary>
        /// True if the client requires an extra staff member to assist before the activity can progress, false otherwise.
        /// </summary>
        public bool DoubleStaff { get; set; }

        /// <summary>
        /// Loads the activity, applies the edits and stores it again; throws MissingClientActivity
        /// before anything changes if the ID is not found.
        /// </summary>
        protected override async Task<EditActivityResponse> ProcessRequest()
        {
            Logger.Info(DEBUG_TAG, $"Requested edit of ClientActivity, ClientActivityId: {ClientActivityId}");

            // Get PerformedClientActivity from database
            PerformedClientActivity? performedClientActivity = await Core.TimeAndAttendance.Model.GetPerformedClientActivityById(ClientActivityId);

            if (performedClientActivity == null)
            {
                throw new TimeAndAttendanceException(TimeAndAttendanceErrorCode.MissingClientActivity);
            }

            ////////// Edit PerformedClientActivity //////////

            performedClientActivity.EditedStartTime = NewStartTime.HasValue ? NewStartTime.Value.ToUniversalTime() : performedClientActivity.EditedStartTime;
            // A null new time keeps the stored value. A supplied time is converted to UTC, so a
            // value of Unspecified kind is treated as local time.
            performedClientActivity.EditedEndTime = NewEndTime.HasValue ? NewEndTime.Value.ToUniversalTime() : performedClientActivity.EditedEndTime;
            // EditTime is refreshed on every edit, even when neither time was supplied.
            performedClientActivity.EditTime = TimeManager.GetTimeUTC();

            // The flag is written when the requested value differs, or when IsOneManned and
            // IsDoubleManned are equal (both true or both false). For example, if both are false
            // and DoubleStaff is false, IsDoubleManned is still set so the pair is written again.
            if (DoubleStaff != performedClientActivity.IsDoubleManned || 
                (performedClientActivity.IsOneManned == performedClientActivity.IsDoubleManned))
            {
                performedClientActivity.IsDoubleManned = DoubleStaff;
            }

            // Reported states revert to their unreported counterpart and ValidationFailure
            // restores PreviousState; every other state is left unchanged.
            if (performedClientActivity.CurrentState == ActivityState.DeclinedReported)
            {
                performedClientActivity.CurrentState = ActivityState.Declined;
            }
            else if (performedClientActivity.CurrentState == ActivityState.EndedReported)
            {
                performedClientActivity.CurrentState = ActivityState.Ended;
            }
            else if (performedClientActivity.CurrentState == ActivityState.ValidationFailure)
            {
                performedClientActivity.CurrentState = performedClientActivity.PreviousState;
            }

            // Store edited PerformedClientActivity back to database
            await Core.TimeAndAttendance.Model.StorePerformedClientActivity(performedClientActivity);

            Logger.Info(DEBUG_TAG, $"Successfully edited a ClientActivity, ClientActivityId: {ClientActivityId}");

            return new EditActivityResponse();
        }
    }
}
