using System;
using System.Threading.Tasks;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A resource task performed in a workshift.
    /// </summary>
    public class PerformedResourceActivity : Activity
    {
        private ResourceTask resourceTask;

        public string OrganizationId { get; set; } = string.Empty;
        public string ResourceId { get; set; } = string.Empty;
        public string PlannedId { get; set; } = string.Empty;
        public string ResourceTaskId { get; set; } = string.Empty;
        public DateTime? EditedStartTime { get; set; }
        public DateTime? EditedEndTime { get; set; }
        public DateTime? EditTime { get; set; }
        public DateTime? PlannedStartTime { get; set; }
        public DateTime? PlannedEndTime { get; set; }
        public ActivityState PreviousState { get; set; }
        public bool IsPrePlanned { get; set; }

        /// <summary>
        /// True once the server has answered the start of the activity.
        /// </summary>
        public bool StartReported { get; set; }

        /// <summary>
        /// The validation text of the server's last answer, empty when it gave none.
        /// </summary>
        public string ValidationMessage { get; set; } = string.Empty;

        public async Task<ResourceTask> GetResourceTask(ModelManager modelManager, bool reload = false)
        {
            if (resourceTask == null || reload)
            {
                resourceTask = await modelManager.GetResourceTaskById(ResourceTaskId);
            }
            return resourceTask;
        }

        /// <summary>
        /// Records that the server has the start; an Ongoing activity becomes OngoingReported.
        /// </summary>
        public async Task UpdateWithServerStart(ModelManager modelManager, string message = "")
        {
            StartReported = true;
            if (CurrentState == ActivityState.Ongoing)
            {
                PreviousState = CurrentState;
                CurrentState = ActivityState.OngoingReported;
            }
            ValidationMessage = message ?? string.Empty;
            await modelManager.StorePerformedResourceActivity(this);
        }

        /// <summary>
        /// Records the server's answer to an end, edit or delete, keeping the state before it as
        /// PreviousState.
        /// </summary>
        public async Task UpdateWithServerEnd(ModelManager modelManager, ActivityState state, string message)
        {
            PreviousState = CurrentState;
            CurrentState = state;
            ValidationMessage = message ?? string.Empty;
            await modelManager.StorePerformedResourceActivity(this);
        }

        public override void InvalidateCachedData()
        {
            resourceTask = null;
        }
    }
}
