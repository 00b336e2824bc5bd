/*
 * Stores a GroupMedicineCabinetMapping as a row linking one group id to one medicine cabinet id,
 * on top of SQLiteMappingObject. Both mapping methods chain to the base and copy the pair only for
 * a GroupMedicineCabinetMapping.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Row linking a group to a medicine cabinet.
    /// </summary>
    internal class SQLiteGroupMedicineCabinetMapping : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        /// <summary>
        /// Both ids are indexed, so the cabinets of a group and the groups of a cabinet can each be
        /// queried through an index.
        /// </summary>
        [Column("GroupId")]
        [Indexed]
        public string GroupId { get; set; } = string.Empty;

        [Column("MedicineCabinetId")]
        [Indexed]
        public string MedicineCabinetId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is GroupMedicineCabinetMapping o)
            {
                GroupId = o.GroupId;
                MedicineCabinetId = o.MedicineCabinetId;
                return true;
            }

            // Any other model type yields false, even when the base succeeded.
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is GroupMedicineCabinetMapping o)
            {
                o.GroupId = GroupId;
                o.MedicineCabinetId = MedicineCabinetId;
                return true;
            }

            return false;
        }
    }
}
