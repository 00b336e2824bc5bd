/*
 * Stores a link between a group id and a resource id as a SQLite row derived from
 * SQLiteMappingObject. MapFromModel copies both ids from a GroupResourceMapping, and MapToModel
 * copies them back. Each runs the base mapping first and returns false if it fails or the object
 * has another type.
 */
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model
{
    internal class SQLiteGroupResourceMapping : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        internal static readonly string TABLE_NAME = "GroupResourceMappings";
        internal static readonly string COLUMN_GROUP_ID = "GroupId";
        internal static readonly string COLUMN_RESOURCE_ID = "ResourceId";

        // --------------------------------
        // Columns
        // --------------------------------

        [Column("GroupId")]
        [MaxLength(12)]
        [Indexed]
        public string GroupId { get; set; } = string.Empty;

        /// <summary>
        /// Each id column gets its own index, which speeds lookups by one id; the Indexed
        /// attributes alone do not make the pair unique.
        /// </summary>
        [Column("ResourceId")]
        [MaxLength(12)]
        [Indexed]
        public string ResourceId { get; set; } = string.Empty;

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.GroupResourceMapping o)
            {
                GroupId = o.GroupId;
                ResourceId = o.ResourceId;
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

            if (modelObject is DalviDex.AssistedLiving.Model.GroupResourceMapping o)
            {
                o.GroupId = GroupId;
                o.ResourceId = ResourceId;
                return true;
            }

            return false;
        }
    }
}
