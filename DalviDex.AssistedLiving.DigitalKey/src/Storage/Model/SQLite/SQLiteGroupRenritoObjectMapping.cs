/*
 * Stores a GroupRenritoObjectMapping as a row linking a group id to a RenritoObjectId, with a
 * RenritoObjectType column beside them. The mapping methods run the SQLiteMappingObject base
 * mapping first, and copy the three columns only for a GroupRenritoObjectMapping.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Row linking a group to a device (lock or tag).
    /// </summary>
    internal class SQLiteGroupRenritoObjectMapping : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        [Column("GroupId")]
        [Indexed]
        public string GroupId { get; set; } = string.Empty;

        /// <summary>
        /// Indexed, unlike RenritoObjectType, so a query that filters by type alone scans the
        /// table.
        /// </summary>
        [Column("RenritoObjectId")]
        [Indexed]
        public string RenritoObjectId { get; set; } = string.Empty;

        [Column("RenritoObjectType")]
        public RenritoObjectType RenritoObjectType { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is GroupRenritoObjectMapping o)
            {
                GroupId = o.GroupId;
                RenritoObjectId = o.RenritoObjectId;
                RenritoObjectType = o.RenritoObjectType;
                return true;
            }

            // Other model types return false here, after the base mapping has run.
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is GroupRenritoObjectMapping o)
            {
                o.GroupId = GroupId;
                o.RenritoObjectId = RenritoObjectId;
                o.RenritoObjectType = RenritoObjectType;
                return true;
            }

            return false;
        }
    }
}
