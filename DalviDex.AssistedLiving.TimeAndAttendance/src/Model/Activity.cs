using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Base of planned and performed client and resource activities. WorkshiftId is the planned
    /// workshift for planned activities and the performed workshift for performed ones.
    /// </summary>
    public abstract class Activity : IdentifiableObject
    {
        public string WorkshiftId { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public ActivityState CurrentState { get; set; }

        /// <summary>
        /// Drops data cached on the activity, so the next read loads it from the database.
        /// </summary>
        public virtual void InvalidateCachedData()
        {
        }
    }
}
