/*
 * Stores a time entry that ties a performed client activity to a specified-time category with an
 * integer Duration. Those three values are copied back onto a PerformedSpecifiedTime after the
 * base mapping succeeds.
 */
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of a time specified on a performed client activity.
    /// </summary>
    internal class SQLitePerformedSpecifiedTime : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        /// <summary>
        /// String link to the parent activity; nothing here checks that such an activity exists.
        /// </summary>
        [Column("PerformedClientActivityId")]
        public string PerformedClientActivityId { get; set; } = string.Empty;

        [Column("SpecifiedTimeCategoryId")]
        public string SpecifiedTimeCategoryId { get; set; } = string.Empty;

        /// <summary>
        /// The unit is not fixed here; the int is stored and returned exactly, so zero or negative
        /// values pass through untouched.
        /// </summary>
        [Column("Duration")]
        public int Duration { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is PerformedSpecifiedTime o)
            {
                PerformedClientActivityId = o.PerformedClientActivityId;
                SpecifiedTimeCategoryId = o.SpecifiedTimeCategoryId;
                Duration = o.Duration;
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
            // A different type returns false and leaves Duration and both ids on the model as they
            // were.
            if (modelObject is PerformedSpecifiedTime o)
            {
                o.PerformedClientActivityId = PerformedClientActivityId;
                o.SpecifiedTimeCategoryId = SpecifiedTimeCategoryId;
                o.Duration = Duration;
                return true;
            }
            return false;
        }
    }
}
