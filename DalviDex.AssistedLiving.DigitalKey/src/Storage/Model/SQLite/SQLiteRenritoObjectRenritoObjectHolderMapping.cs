/*
 * Maps a RenritoObjectRenritoObjectHolderMapping to a row of object id and type plus holder id and
 * type. The storage class looks rows up by the object pair or by the holder pair, and deletes a
 * row only when all four fields match. The device count query reads the two type columns as
 * integers.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Row linking a device (lock or tag) to a holder (client, location, key safe or medicine
    /// cabinet).
    /// </summary>
    internal class SQLiteRenritoObjectRenritoObjectHolderMapping : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        /// <summary>
        /// Both id columns are indexed, matching the two lookup methods. Each lookup also filters
        /// on the unindexed type column, so equal ids of different types stay apart.
        /// </summary>
        [Column("RenritoObjectId")]
        [Indexed]
        public string RenritoObjectId { get; set; } = string.Empty;

        /// <summary>
        /// GetClientsAmountOfDevicesView compares this column and RenritoObjectHolderType with the
        /// literal 1, so the numeric values of these enums are part of that query's meaning.
        /// </summary>
        [Column("RenritoObjectType")]
        public RenritoObjectType RenritoObjectType { get; set; }

        [Column("RenritoObjectHolderId")]
        [Indexed]
        public string RenritoObjectHolderId { get; set; } = string.Empty;

        [Column("RenritoObjectHolderType")]
        public RenritoObjectHolderType RenritoObjectHolderType { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is RenritoObjectRenritoObjectHolderMapping o)
            {
                RenritoObjectId = o.RenritoObjectId;
                RenritoObjectType = o.RenritoObjectType;
                RenritoObjectHolderId = o.RenritoObjectHolderId;
                RenritoObjectHolderType = o.RenritoObjectHolderType;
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

            if (modelObject is RenritoObjectRenritoObjectHolderMapping o)
            {
                o.RenritoObjectId = RenritoObjectId;
                o.RenritoObjectType = RenritoObjectType;
                o.RenritoObjectHolderId = RenritoObjectHolderId;
                o.RenritoObjectHolderType = RenritoObjectHolderType;
                return true;
            }

            return false;
        }
    }
}
