using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A client visit performed in a workshift. The receipt type and device id tell what the visit
    /// was started and ended on (a lock, an NFC tag, a QR code or a Bluetooth tag).
    /// </summary>
    public class PerformedClientActivity : Activity
    {
        private ActivityNoteCollection notes;
        private ProvidedServiceCollection providedServices;
        private PerformedSpecifiedTimeCollection specifiedTimes;
        private ServiceCollection plannedServices;

        public string ClientId { get; set; } = string.Empty;
        public string OrganizationId { get; set; } = string.Empty;
        public string ResourceId { get; set; } = string.Empty;
        public string PlannedId { get; set; } = string.Empty;
        public DateTime? EditedStartTime { get; set; }
        public DateTime? EditedEndTime { get; set; }
        public DateTime? EditTime { get; set; }
        public DateTime? PlannedStartTime { get; set; }
        public DateTime? PlannedEndTime { get; set; }
        public ActivityState PreviousState { get; set; }
        public ActivityStatus Status { get; set; }
        public RenritoObjectType StartActivityReceiptType { get; set; }
        public string StartActivityReceiptDeviceId { get; set; } = string.Empty;
        public RenritoObjectType EndActivityReceiptType { get; set; }
        public string EndActivityReceiptDeviceId { get; set; } = string.Empty;
        public bool IsDoubleManned { get; set; }
        public bool IsOneManned { get; set; }
        public bool IsPrePlanned { get; set; }

        /// <summary>
        /// True once the server has answered the start of the activity.
        /// </summary>
        public bool StartReported { get; set; }

        /// <summary>
        /// The validation text of the server's last answer, empty when it gave none.
        /// </summary>
        public string ValidationMessage { get; set; } = string.Empty;

        public async Task<ActivityNoteCollection> GetNotes(ModelManager modelManager, bool reload = false)
        {
            if (notes == null || reload)
            {
                notes = await modelManager.GetActivityNotesByActivityId(ObjectId);
            }
            return notes;
        }

        public async Task<ProvidedServiceCollection> GetProvidedServices(ModelManager modelManager, bool reload = false)
        {
            if (providedServices == null || reload)
            {
                providedServices = await modelManager.GetProvidedServicesByClientActivityId(ObjectId);
            }
            return providedServices;
        }

        public async Task<PerformedSpecifiedTimeCollection> GetSpecifiedTimes(ModelManager modelManager, bool reload = false)
        {
            if (specifiedTimes == null || reload)
            {
                specifiedTimes = await modelManager.GetPerformedSpecifiedTimesByPerformedClientActivityId(ObjectId);
            }
            return specifiedTimes;
        }

        /// <summary>
        /// The services planned for the planned visit this activity was started from; empty for an
        /// unplanned visit.
        /// </summary>
        public async Task<ServiceCollection> GetPlannedServices(ModelManager modelManager, bool reload = false)
        {
            if (plannedServices == null || reload)
            {
                plannedServices = await modelManager.GetPlannedServicesForPlannedClientActivity(PlannedId);
            }
            return plannedServices;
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
            await modelManager.StorePerformedClientActivity(this);
        }

        /// <summary>
        /// Records the server's answer to an end, edit or delete. The state before it is kept as
        /// PreviousState, so an edit after a ValidationFailure can go back to it.
        /// </summary>
        public async Task UpdateWithServerEnd(ModelManager modelManager, ActivityState state, string message)
        {
            PreviousState = CurrentState;
            CurrentState = state;
            ValidationMessage = message ?? string.Empty;
            await modelManager.StorePerformedClientActivity(this);
        }

        public override void InvalidateCachedData()
        {
            notes = null;
            providedServices = null;
            specifiedTimes = null;
            plannedServices = null;
        }
    }
}
