/*
 * Converts a comment on a planned client activity between its domain model and a SQLite row.
 * Besides the fields the base row class maps, only the PlannedClientActivityId link is copied:
 * MapFromModel does it before a write and MapToModel after a read.
 */
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of a comment on a planned client activity.
    /// </summary>
    internal class SQLitePlannedClientActivityComment : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        [Column("PlannedClientActivityId")]
        public string PlannedClientActivityId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            // The base class maps its own fields first. If it returns false, the call ends before
            // the link is copied.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is PlannedClientActivityComment o)
            {
                PlannedClientActivityId = o.PlannedClientActivityId;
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
            if (modelObject is PlannedClientActivityComment o)
            {
                o.PlannedClientActivityId = PlannedClientActivityId;
                return true;
            }
            return false;
        }
    }
}
