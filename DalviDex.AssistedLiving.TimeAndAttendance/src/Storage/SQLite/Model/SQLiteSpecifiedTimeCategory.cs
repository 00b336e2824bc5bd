/*
 * Converts a specified time category between its domain model and a SQLite row, copying name, sort
 * order, time type and duration precision in both directions once the base mapping has succeeded.
 */
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of a specified time category.
    /// </summary>
    internal class SQLiteSpecifiedTimeCategory : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        [Column("Name")]
        public string Name { get; set; } = string.Empty;

        [Column("SortOrder")]
        public int SortOrder { get; set; }

        /// <summary>
        /// SpecifiedTimeType and DurationPrecision are enum columns. sqlite-net stores enums as
        /// integers by default, so existing rows read back the same only while those numeric values
        /// stay stable.
        /// </summary>
        [Column("SpecifiedTimeType")]
        public SpecifiedTimeType SpecifiedTimeType { get; set; }

        [Column("DurationPrecision")]
        public DurationPrecision DurationPrecision { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            // Any other type returns false and leaves all four fields as they were.
            if (modelObject is SpecifiedTimeCategory o)
            {
                Name = o.Name;
                SortOrder = o.SortOrder;
                SpecifiedTimeType = o.SpecifiedTimeType;
                DurationPrecision = o.DurationPrecision;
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
            if (modelObject is SpecifiedTimeCategory o)
            {
                o.Name = Name;
                o.SortOrder = SortOrder;
                o.SpecifiedTimeType = SpecifiedTimeType;
                o.DurationPrecision = DurationPrecision;
                return true;
            }
            return false;
        }
    }
}
