/*
 * Stores a link between a resource id and an organization id as a SQLite row derived from
 * SQLiteMappingObject, with each id column indexed for lookups by either side. MapFromModel and
 * MapToModel copy the two ids between the row and a ResourceOrganizationMapping after the base
 * mapping succeeds. They return false if it fails or the object has another type.
 */
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model
{
    internal class SQLiteResourceOrganizationMapping : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        // --------------------------------
        // Constant column names
        // --------------------------------

        internal static readonly string TABLE_NAME = "ResourceOrganizationMappings";
        /// <summary>
        /// These constants equal the Column attribute strings below.
        /// </summary>
        internal static readonly string COLUMN_RESOURCE_ID = "ResourceId";
        internal static readonly string COLUMN_ORGANIZATION_ID = "OrganizationId";

        // --------------------------------
        // Columns
        // --------------------------------

        [Column("ResourceId")]
        [MaxLength(12)]
        [Indexed]
        public string ResourceId { get; set; } = string.Empty;

        /// <summary>
        /// Ids are declared varchar(12) through MaxLength, a length SQLite does not enforce.
        /// </summary>
        [Column("OrganizationId")]
        [MaxLength(12)]
        [Indexed]
        public string OrganizationId { get; set; } = string.Empty;

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.ResourceOrganizationMapping o)
            {
                ResourceId = o.ResourceId;
                OrganizationId = o.OrganizationId;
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

            // A false return after the base succeeded still leaves the base fields set on the
            // model.
            if (modelObject is DalviDex.AssistedLiving.Model.ResourceOrganizationMapping o)
            {
                o.ResourceId = ResourceId;
                o.OrganizationId = OrganizationId;
                return true;
            }

            return false;
        }
    }
}
