/*
 * Stores a GroupKeySafeMapping as a row pairing a group id with a key safe id, beside the
 * SQLiteMappingObject columns. Each mapping method runs the base first and copies both ids only
 * for a GroupKeySafeMapping.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Row linking a group to a key safe.
    /// </summary>
    internal class SQLiteGroupKeySafeMapping : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        /// <summary>
        /// Each id has its own index, so both lookups use an index: the key safes of a group, and
        /// the groups of a key safe.
        /// </summary>
        [Column("GroupId")]
        [Indexed]
        public string GroupId { get; set; } = string.Empty;

        [Column("KeySafeId")]
        [Indexed]
        public string KeySafeId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is GroupKeySafeMapping o)
            {
                GroupId = o.GroupId;
                KeySafeId = o.KeySafeId;
                return true;
            }

            // Other model types end here with false.
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is GroupKeySafeMapping o)
            {
                o.GroupId = GroupId;
                o.KeySafeId = KeySafeId;
                return true;
            }

            return false;
        }
    }
}
