/*
 * Row type for a role type. It adds only Name to the base identifiable columns. Each mapping
 * direction returns false unless the base mapping succeeds and the object is a RoleType.
 */
using SharedCore.ResourcePermissions.Model;
using SharedCore.Storage.BaseSQLite.Model;
using SQLite;

namespace SharedCore.ResourcePermissions.Storage.SQLite
{
    internal class SQLiteRoleType : SQLiteIdentifiableObject
    {
        [Column("Name")]
        public string Name { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            // If the base mapping fails, Name is neither read nor written.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is RoleType roleType)
            {
                Name = roleType.Name;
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

            if (modelObject is RoleType roleType)
            {
                roleType.Name = Name;
                return true;
            }

            return false;
        }
    }
}
