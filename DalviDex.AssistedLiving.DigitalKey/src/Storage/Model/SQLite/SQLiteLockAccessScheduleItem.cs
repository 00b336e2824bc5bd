/*
 * Maps one LockAccessScheduleItem to a row that holds the owning schedule's id and a start and end
 * TimeSpan. Rows are found and deleted by ScheduleId, which
 * RemoveLockAccessSchedulesByOrganizationIds compares with the ObjectId values of the schedules it
 * has just removed.
 */
using SQLite;
using System;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// One time window of a lock access schedule.
    /// </summary>
    internal class SQLiteLockAccessScheduleItem : SharedCore.Storage.BaseSQLite.Model.SQLiteBaseObject
    {
        [Column("ScheduleId")]
        [Indexed]
        public string ScheduleId { get; set; } = string.Empty;

        /// <summary>
        /// Neither mapping direction compares StartTime with EndTime, so a window is stored exactly
        /// as the model gives it, even when its end comes before its start.
        /// </summary>
        [Column("StartTime")]
        public TimeSpan StartTime { get; set; }

        [Column("EndTime")]
        public TimeSpan EndTime { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // Any other model type returns false after the base mapping has already run.
            if (modelObject is LockAccessScheduleItem o)
            {
                ScheduleId = o.ScheduleId;
                StartTime = o.StartTime;
                EndTime = o.EndTime;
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

            if (modelObject is LockAccessScheduleItem o)
            {
                o.ScheduleId = ScheduleId;
                o.StartTime = StartTime;
                o.EndTime = EndTime;
                return true;
            }

            return false;
        }
    }
}
