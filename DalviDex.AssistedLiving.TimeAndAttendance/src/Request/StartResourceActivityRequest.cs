/*
 * Starts a new performed resource activity for the current user. It checks that the requested
 * resource task exists, builds an Ongoing activity stamped with the UTC start time, the current
 * user, the active workshift and the organization, and stores it. When a planned activity id is
 * given, that planned record is loaded, set to the same state and stored first. The new activity
 * then takes its name, description, id and planned times. A missing task or planned activity
 * raises a TimeAndAttendanceException, and the response carries only the new activity's state.
 */
namespace DalviDex.AssistedLiving.TimeAndAttendance.Request
{
	using System;
	using System.Threading.Tasks;

    using SharedCore.Logging;
    using SharedCore.Request;
    using SharedCore.Time;

    using DalviDex.AssistedLiving.Authorization;
    using DalviDex.AssistedLiving.TimeAndAttendance.Exceptions;
    using DalviDex.AssistedLiving.TimeAndAttendance.Model;
    using DalviDex.AssistedLiving.TimeAndAttendance.Response;

    /// <summary>
    /// This request starts a new <see cref="PerformedResourceActivity"/>
    /// </summary>
    public class StartResourceActivityRequest : AbstractStartActivityRequest
    {
        /// <summary>
        /// Debug Tag
        /// </summary>
        private const string DEBUG_TAG = "StartResourceActivity";

        #region Properties

        /// <summary>
        /// Resource task Id
        /// </summary>
        /// <seealso cref="ResourceTask.ObjectId"/>
        public string ResourceTaskId { get; set; } = string.Empty;

        /// <summary>
        /// Planned resource activity Id
        /// </summary>
        /// <seealso cref="PlannedResourceActivity.ObjectId"/>
        public string PlannedResourceActivityId { get; set; } = string.Empty;

        #endregion

        #region AbstractCoreRequest<StartActivityResponse, ITimeAndAttendanceSupportedCore> Overrides

        /// <summary>
        /// Process request.
        /// </summary>
        /// <seealso cref="AbstractCoreRequest{T1, T2}.ProcessRequest"/>
        /// <returns>Response.</returns>
        protected override async Task<StartActivityResponse> ProcessRequest()
        {
            Logger.Info(DEBUG_TAG, $"Requested start of ResourceActivity, ResourceTaskId: {this.ResourceTaskId}");

            // The response is created up front but is filled only after the activity has been
            // stored.
            var result = new StartActivityResponse();

            // Check if ResourceTaskId is set
            if (string.IsNullOrEmpty(this.ResourceTaskId))
            {
                // A null or empty id raises the same error code as an id that matches no task.
                throw new TimeAndAttendanceException(TimeAndAttendanceErrorCode.MissingResourceTask);
            }

            // Get ResourceTask
            var resourceTask = await this.Core.TimeAndAttendance.Model.GetResourceTaskById(this.ResourceTaskId);
            if (resourceTask == null)
            {
                throw new TimeAndAttendanceException(TimeAndAttendanceErrorCode.MissingResourceTask);
            }

            // Create new PerformedResourceActivity
            var startedActivity = new PerformedResourceActivity();
            // The "N" format gives 32 hex digits with no hyphens.
            startedActivity.ObjectId = Guid.NewGuid().ToString("N");
            startedActivity.StartTime = TimeManager.GetTimeUTC();
            startedActivity.CurrentState = ActivityState.Ongoing;
            startedActivity.ResourceTaskId = resourceTask.ObjectId;
            // The task name is only a default; a planned activity's name replaces it further down.
            startedActivity.Name = resourceTask.Name;
            // This stays false unless the planned activity is found below.
            startedActivity.IsPrePlanned = false;
            startedActivity.ResourceId = this.Core.TimeAndAttendance.Authorization.CurrentUserId;
            startedActivity.WorkshiftId = this.Core.TimeAndAttendance.CurrentWorkspace.ActiveWorkshift.ObjectId;
            startedActivity.OrganizationId = this.Core.TimeAndAttendance.Authorization.CurrentOrganizationId;

            // Check if activity is pre-planned
            if (!string.IsNullOrEmpty(this.PlannedResourceActivityId))
			{
				Logger.Info(DEBUG_TAG, $"ResourceActivity is Planned, PlannedResourceActivityId: {this.PlannedResourceActivityId}");

				// Lookup happens only when PlannedResourceActivityId is non-empty; an empty id
				// skips planning entirely and the activity is stored as unplanned.
				var plannedResourceActivity = await this.Core.TimeAndAttendance.Model.GetPlannedResourceActivityById(this.PlannedResourceActivityId);
				if (plannedResourceActivity == null)
				{
					throw new TimeAndAttendanceException(TimeAndAttendanceErrorCode.MissingPlannedResourceActivity);
				}

				// The planned record is saved before the performed activity. If the later store
				// fails, the planned record is already marked Ongoing.
				plannedResourceActivity.CurrentState = startedActivity.CurrentState;
                await this.Core.TimeAndAttendance.Model.StorePlannedResourceActivity(plannedResourceActivity);

                startedActivity.IsPrePlanned = true;
                startedActivity.Name = plannedResourceActivity.Name;
                startedActivity.Description = plannedResourceActivity.Description;
                // PlannedId links the performed activity back to its plan. The planned start and
                // end times are copied alongside it.
                startedActivity.PlannedId = plannedResourceActivity.ObjectId;
                startedActivity.PlannedStartTime = plannedResourceActivity.StartTime;
                startedActivity.PlannedEndTime = plannedResourceActivity.EndTime;
            }

            // Save activity
            await this.Core.TimeAndAttendance.Model.StorePerformedResourceActivity(startedActivity);

            Logger.Info(DEBUG_TAG, $"Successfully started ResourceActivity with ID: {startedActivity.ObjectId}");
			// Here this is always Ongoing, the state set at creation.
			result.NewActivityState = startedActivity.CurrentState;

			return result;
        }

        #endregion
    }
}
