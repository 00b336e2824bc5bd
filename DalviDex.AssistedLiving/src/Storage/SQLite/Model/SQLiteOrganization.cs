/*
 * Stores an organization row: the Name column on top of the identity columns from
 * SQLiteIdentifiableObject. MapFromModel and MapToModel copy Name between this row and an
 * Organization once the base mapping succeeds, and return false otherwise.
 */
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model
{
    internal class SQLiteOrganization : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        internal static readonly string TABLE_NAME = "Organizations";
        internal static readonly string COLUMN_NAME = "Name";

        // --------------------------------
        // Columns
        // --------------------------------

        [Column("Name")]
        [MaxLength(12)]
        public string Name { get; set; } = string.Empty;

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            // The base mapping goes first; a false from it, or a model of another type, leaves
            // Name unchanged.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.Organization o)
            {
                Name = o.Name;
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

            // After a successful base call, a model that is not an Organization still carries the
            // base fields written above.
            if (modelObject is DalviDex.AssistedLiving.Model.Organization o)
            {
                o.Name = Name;
                return true;
            }

            return false;
        }
    }
}
