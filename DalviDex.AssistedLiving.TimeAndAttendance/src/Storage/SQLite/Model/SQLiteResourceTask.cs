/*
 * Converts a resource task between its domain model and a SQLite row, copying its name, sort
 * order, selectability flag and category link in both directions after the base fields.
 */
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of a resource task.
    /// </summary>
    internal class SQLiteResourceTask : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        [Column("Name")]
        public string Name { get; set; } = string.Empty;

        [Column("SortOrder")]
        public int SortOrder { get; set; }

        /// <summary>
        /// Stored as a bool column, which sqlite-net keeps as an integer 0 or 1.
        /// </summary>
        [Column("ResourceActivitySelectable")]
        public bool ResourceActivitySelectable { get; set; }

        /// <summary>
        /// Unlike the string ids in the other rows, this category link is a nullable int, and null
        /// is written and read back unchanged.
        /// </summary>
        [Column("ResourceTaskCategoryId")]
        public int? ResourceTaskCategoryId { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            // Any other model type returns false and leaves the row untouched.
            if (modelObject is ResourceTask o)
            {
                Name = o.Name;
                SortOrder = o.SortOrder;
                ResourceActivitySelectable = o.ResourceActivitySelectable;
                ResourceTaskCategoryId = o.ResourceTaskCategoryId;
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
            if (modelObject is ResourceTask o)
            {
                o.Name = Name;
                o.SortOrder = SortOrder;
                o.ResourceActivitySelectable = ResourceActivitySelectable;
                o.ResourceTaskCategoryId = ResourceTaskCategoryId;
                return true;
            }
            return false;
        }
    }
}
