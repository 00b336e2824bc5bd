/*
 * Stores a link between a group id and a client id as a SQLite row derived from
 * SQLiteMappingObject. Both columns are indexed, so rows can be found by either id. The mapping
 * methods let the base copy first and then copy the two ids. They return false if the base fails
 * or the object is not a GroupClientMapping.
 */
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model
{
    internal class SQLiteGroupClientMapping : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        internal static readonly string TABLE_NAME = "GroupClientMapping";
        internal static readonly string COLUMN_GROUP_ID = "GroupId";
        internal static readonly string COLUMN_CLIENT_ID = "ClientId";

        // --------------------------------
        // Columns
        // --------------------------------

        [Column("GroupId")]
        [MaxLength(12)]
        [Indexed]
        public string GroupId { get; set; } = string.Empty;

        /// <summary>
        /// sqlite-net turns MaxLength into a varchar(12) declaration, which SQLite itself does not
        /// enforce, so longer ids are still stored.
        /// </summary>
        [Column("ClientId")]
        [MaxLength(12)]
        [Indexed]
        public string ClientId { get; set; } = string.Empty;

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.GroupClientMapping o)
            {
                GroupId = o.GroupId;
                ClientId = o.ClientId;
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

            if (modelObject is DalviDex.AssistedLiving.Model.GroupClientMapping o)
            {
                o.GroupId = GroupId;
                o.ClientId = ClientId;
                return true;
            }

            return false;
        }
    }
}
