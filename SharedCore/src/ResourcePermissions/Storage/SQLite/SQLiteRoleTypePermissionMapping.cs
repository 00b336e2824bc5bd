/*
 * Row type for one grant of a permission to a role type. Both mapping directions copy the two ids
 * only after the base mapping succeeds. They return false when the base fails or when the object
 * is not a RoleTypePermissionMapping.
 */
using SharedCore.ResourcePermissions.Model;
using SharedCore.Storage.BaseSQLite.Model;
using SQLite;

namespace SharedCore.ResourcePermissions.Storage.SQLite
{
    internal class SQLiteRoleTypePermissionMapping : SQLiteMappingObject
    {
        /// <summary>
        /// Indexed; GetRoleTypePermissionMappingsByRoleTypeId filters on this column alone, and the
        /// upsert matches it together with PermissionId.
        /// </summary>
        [Column("RoleTypeId")]
        [Indexed]
        public string RoleTypeId { get; set; } = string.Empty;

        [Column("PermissionId")]
        public string PermissionId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is RoleTypePermissionMapping mapping)
            {
                RoleTypeId = mapping.RoleTypeId;
                PermissionId = mapping.PermissionId;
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

            if (modelObject is RoleTypePermissionMapping mapping)
            {
                mapping.RoleTypeId = RoleTypeId;
                mapping.PermissionId = PermissionId;
                return true;
            }

            return false;
        }
    }
}
