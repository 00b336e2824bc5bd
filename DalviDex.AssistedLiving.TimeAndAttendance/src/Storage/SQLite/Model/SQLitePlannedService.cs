/*
 * Converts a service planned for a planned client activity between its domain model and a SQLite
 * row. Each row pairs one PlannedClientActivityId with one ServiceId, and the two mapping methods
 * copy exactly those two strings after the base class has mapped its own fields.
 */
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of a service planned for a planned client activity.
    /// </summary>
    internal class SQLitePlannedService : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        /// <summary>
        /// Empty by default, so a new row never starts with a null link.
        /// </summary>
        [Column("PlannedClientActivityId")]
        public string PlannedClientActivityId { get; set; } = string.Empty;

        [Column("ServiceId")]
        public string ServiceId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            // A model of any other type returns false, and the row keeps its previous values.
            if (modelObject is PlannedService o)
            {
                PlannedClientActivityId = o.PlannedClientActivityId;
                ServiceId = o.ServiceId;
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
            if (modelObject is PlannedService o)
            {
                o.PlannedClientActivityId = PlannedClientActivityId;
                o.ServiceId = ServiceId;
                return true;
            }
            return false;
        }
    }
}
