/*
 * Stores a RequiresLiftedDoorHandleBeforeLockingLockReport as a row. The base SQLiteLockReport
 * maps the shared report columns, and this class adds one boolean column that MapFromModel and
 * MapToModel copy in each direction.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued RequiresLiftedDoorHandleBeforeLockingLockReport.
    /// </summary>
    internal class SQLiteRequiresLiftedDoorHandleBeforeLockingLockReport : SQLiteLockReport
    {
        [Column("RequiresLiftedDoorHandleBeforeLocking")]
        public bool RequiresLiftedDoorHandleBeforeLocking { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            // The base fields are copied first. If the base rejects the object, this class adds
            // nothing and returns false.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is RequiresLiftedDoorHandleBeforeLockingLockReport o)
            {
                RequiresLiftedDoorHandleBeforeLocking = o.RequiresLiftedDoorHandleBeforeLocking;
                return true;
            }

            // Reached for any other model type. The base columns may already be filled, yet the
            // call still returns false.
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is RequiresLiftedDoorHandleBeforeLockingLockReport o)
            {
                o.RequiresLiftedDoorHandleBeforeLocking = RequiresLiftedDoorHandleBeforeLocking;
                return true;
            }

            return false;
        }
    }
}
