/*
 * Copies a group's Name and OrganizationId between the Group model and this SQLite row, in each
 * direction. Both mapping methods run the base mapping first, then copy the two fields only when
 * the object is a Group. They return false when either step fails.
 */
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model
{
    /// <summary>
    /// Row type for a group; the id comes from the identifiable base.
    /// </summary>
    internal class SQLiteGroup : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        // --------------------------------
        // Columns
        // --------------------------------

        [Column("Name")]
        public string Name { get; set; } = string.Empty;

        [Column("OrganizationId")]
        public string OrganizationId { get; set; } = string.Empty;

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            // If the base mapping returns false, the two columns here are not touched.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.Group o)
            {
                Name = o.Name;
                OrganizationId = o.OrganizationId;
                return true;
            }

            // The base mapping has already run when a non-Group object reaches this line, so false
            // here can follow a partial copy.
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.Group o)
            {
                o.Name = Name;
                o.OrganizationId = OrganizationId;
                return true;
            }

            // As in MapFromModel, false can come after the base has already mapped its own part.
            return false;
        }
    }
}
