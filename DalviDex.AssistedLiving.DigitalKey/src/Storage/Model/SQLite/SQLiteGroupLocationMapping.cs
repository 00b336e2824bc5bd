/*
 * Stores a GroupLocationMapping as a row pairing a group id with a location id, next to the
 * SQLiteMappingObject columns. MapFromModel and MapToModel run the base mapping first, and return
 * false when it fails or the type differs.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Row linking a group to a location.
    /// </summary>
    internal class SQLiteGroupLocationMapping : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        /// <summary>
        /// Indexed, as is LocationId, so the link can be followed from either end.
        /// </summary>
        [Column("GroupId")]
        [Indexed]
        public string GroupId { get; set; } = string.Empty;

        [Column("LocationId")]
        [Indexed]
        public string LocationId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is GroupLocationMapping o)
            {
                GroupId = o.GroupId;
                LocationId = o.LocationId;
                return true;
            }

            // A mismatched type returns false after the base has already copied its columns.
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is GroupLocationMapping o)
            {
                o.GroupId = GroupId;
                o.LocationId = LocationId;
                return true;
            }

            return false;
        }
    }
}
