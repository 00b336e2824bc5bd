using System;
using System.Threading.Tasks;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A workshift worked by a resource. StartReported and EndReported tell whether the server has
    /// answered the start and the end (or signing or deletion) of the shift.
    /// </summary>
    public class PerformedWorkshift : IdentifiableObject
    {
        public WorkshiftState State { get; set; }
        public string OrganizationId { get; set; } = string.Empty;
        public string PlannedId { get; set; } = string.Empty;
        public string ResourceId { get; set; } = string.Empty;
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public bool StartReported { get; set; }
        public bool EndReported { get; set; }

        /// <summary>
        /// The validation text of the server's last answer, empty when it gave none.
        /// </summary>
        public string ValidationMessage { get; set; } = string.Empty;

        public async Task UpdateWithServerStart(ModelManager modelManager, WorkshiftState state, string message = "")
        {
            State = state;
            StartReported = true;
            ValidationMessage = message ?? string.Empty;
            await modelManager.StoreWorkshift(this);
        }

        public async Task UpdateWithServerEnd(ModelManager modelManager, WorkshiftState state, string message = "")
        {
            State = state;
            EndReported = true;
            ValidationMessage = message ?? string.Empty;
            await modelManager.StoreWorkshift(this);
        }
    }
}
