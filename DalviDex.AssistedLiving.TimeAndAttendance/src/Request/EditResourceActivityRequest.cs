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
    /// Edits an existing ResourceActivity
    /// </summary>
    public class EditResourceActivityRequest : AbstractEditActivityRequest
    {
        private const string DEBUG_TAG = "EditResourceActivityRequest";

        #region Model Parameters

        /// <summary>
        /// The ID of the ResourceActivity to be edited
        /// </summary>
        public string ResourceActivityId { get; set; } = string.Empty;

        #endregion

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
        /// In the event the start time or end time changed, we need to update the ResourceTask information for notes
        /// </summary>
        public string ResourceTaskId { get; set; } = string.Empty;

        /// <summary>
        /// Both the activity and the ResourceTask named by ResourceTaskId must exist. Either lookup
        /// failing throws before any field is changed.
        /// </summary>
        protected override async Task<EditActivityResponse> ProcessRequest()
        {
            Logger.Info(DEBUG_TAG, $"Requested edit of ResourceActivity, ResourceActivityId: {ResourceActivityId}");

            // Get PerformedResourceActivity from database
            PerformedResourceActivity? resourceActivity = await Core.TimeAndAttendance.Model.GetPerformedResourceActivityById(ResourceActivityId);

            // Verify ResourceActivity was retrieved
            if (resourceActivity == null)
            {
                throw new TimeAndAttendanceException(TimeAndAttendanceErrorCode.MissingResourceActivity);
            }

            // Get associated ResourceTask from database
            ResourceTask? resourceTask = await Core.TimeAndAttendance.Model.GetResourceTaskById(ResourceTaskId);

            // Verify ResourceTask was retrieved
            if (resourceTask == null)
            {
                throw new TimeAndAttendanceException(TimeAndAttendanceErrorCode.MissingResourceTask);
            }

            ////////// Edit PerformedResourceActivity //////////

            resourceActivity.Name = resourceTask.Name;
            // Name and task ID are always overwritten from the looked-up task, whatever the
            // activity's state, so a task change is stored even when times are not.
            resourceActivity.ResourceTaskId = ResourceTaskId;
            
            // Times, EditTime and state only change in these four states. In any other state only
            // the name and task are updated, and the activity is still stored.
            if (resourceActivity.CurrentState == ActivityState.Ended || resourceActivity.CurrentState == ActivityState.EndedReported ||
                resourceActivity.CurrentState == ActivityState.ValidationFailure || resourceActivity.CurrentState == ActivityState.Conflict)
            {
                resourceActivity.EditedStartTime = NewStartTime.HasValue ? NewStartTime.Value.ToUniversalTime() : resourceActivity.EditedStartTime;
                // A null new time keeps the stored value. A supplied time is converted to UTC, so
                // a value of Unspecified kind is treated as local time.
                resourceActivity.EditedEndTime = NewEndTime.HasValue ? NewEndTime.Value.ToUniversalTime() : resourceActivity.EditedEndTime;

                // EditTime is set only inside this state check, so edits made in other states
                // leave it untouched.
                resourceActivity.EditTime = TimeManager.GetTimeUTC();

                // EndedReported reverts to Ended and ValidationFailure restores PreviousState;
                // Ended and Conflict keep their state.
                if (resourceActivity.CurrentState == ActivityState.DeclinedReported)
                {
                    resourceActivity.CurrentState = ActivityState.Declined;
                }
                else if (resourceActivity.CurrentState == ActivityState.EndedReported)
                {
                    resourceActivity.CurrentState = ActivityState.Ended;
                }
                else if (resourceActivity.CurrentState == ActivityState.ValidationFailure)
                {
                    resourceActivity.CurrentState = resourceActivity.PreviousState;
                }
            }

            // Store edited PerformedResourceActivity back to database
            await Core.TimeAndAttendance.Model.StorePerformedResourceActivity(resourceActivity);

            Logger.Info(DEBUG_TAG, $"Successfully edited a ResourceActivity, ResourceActivity: {ResourceActivityId}");

            return new EditActivityResponse();
        }
    }
}
