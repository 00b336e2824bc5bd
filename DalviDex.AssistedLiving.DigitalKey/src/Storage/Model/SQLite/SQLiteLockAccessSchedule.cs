/*
 * Maps a LockAccessSchedule to and from an SQLite row that adds OrganizationId and ScheduleType to
 * the base identifiable columns. The storage class reads and deletes schedules by OrganizationId,
 * and it deletes their items by the ObjectId values of the removed schedules.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Lock access schedule of an organization; its items are kept in SQLiteLockAccessScheduleItem.
    /// </summary>
    internal class SQLiteLockAccessSchedule : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        /// <summary>
        /// Indexed because GetLockAccessesSchedulesByOrganizationId and
        /// RemoveLockAccessSchedulesByOrganizationIds both filter on this column.
        /// </summary>
        [Column("OrganizationId")]
        [Indexed]
        public string OrganizationId { get; set; } = string.Empty;

        [Column("ScheduleType")]
        public LockAccessScheduleType ScheduleType { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            // The base columns are copied first. If that step fails, the schedule fields stay
            // untouched and false is returned.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is LockAccessSchedule o)
            {
                OrganizationId = o.OrganizationId;
                ScheduleType = o.ScheduleType;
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

            // Any model that is not a LockAccessSchedule returns false, after the base mapping has
            // already run on it.
            if (modelObject is LockAccessSchedule o)
            {
                o.OrganizationId = OrganizationId;
                o.ScheduleType = ScheduleType;
                return true;
            }

            return false;
        }
    }
}
