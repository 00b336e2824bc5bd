/*
 * Converts a planned resource activity between its domain model and a SQLite row, copying the
 * workshift link, name, description, start and end times and current state. MapFromModel copies
 * the times as they are, and MapToModel only relabels them as UTC, so the clock value read back
 * equals the one written.
 */
using System;
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of a planned resource activity.
    /// Times are stored in UTC; reading them back marks them as UTC again.
    /// </summary>
    internal class SQLitePlannedResourceActivity : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        [Column("WorkshiftId")]
        public string WorkshiftId { get; set; } = string.Empty;

        [Column("Name")]
        public string Name { get; set; } = string.Empty;

        [Column("Description")]
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Nullable, so an activity without a start time keeps null in both directions.
        /// </summary>
        [Column("StartTime")]
        public DateTime? StartTime { get; set; }

        [Column("EndTime")]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Stored as an enum column. sqlite-net writes enums as their integer value by default, so
        /// renumbering ActivityState would change what stored rows mean.
        /// </summary>
        [Column("CurrentState")]
        public ActivityState CurrentState { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is PlannedResourceActivity o)
            {
                WorkshiftId = o.WorkshiftId;
                Name = o.Name;
                Description = o.Description;
                StartTime = o.StartTime;
                EndTime = o.EndTime;
                CurrentState = o.CurrentState;
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            if (modelObject is PlannedResourceActivity o)
            {
                o.WorkshiftId = WorkshiftId;
                o.Name = Name;
                o.Description = Description;
                // SpecifyKind changes only the Kind, not the ticks, so a stored 08:00 comes back
                // as 08:00 UTC rather than being shifted by the device's time zone.
                o.StartTime = StartTime.HasValue ? DateTime.SpecifyKind(StartTime.Value, DateTimeKind.Utc) : (DateTime?)null;
                o.EndTime = EndTime.HasValue ? DateTime.SpecifyKind(EndTime.Value, DateTimeKind.Utc) : (DateTime?)null;
                o.CurrentState = CurrentState;
                return true;
            }
            return false;
        }
    }
}
