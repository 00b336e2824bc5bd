/*
 * Data holder for a resource's planned workshift within an organization, with optional start and
 * end times.
 */
using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A workshift planned for a resource.
    /// </summary>
    public class PlannedWorkshift : IdentifiableObject
    {
        public string ResourceId { get; set; } = string.Empty;
        public string OrganizationId { get; set; } = string.Empty;
        /// <summary>
        /// Both times are nullable, so readers must handle a plan without a start or end.
        /// </summary>
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
    }
}
