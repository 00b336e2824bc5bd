/*
 * Row type that links a resource and an organisation to a role type. PermissionStorage queries it
 * by resource and organisation, and deletes it by resource. MapFromModel and MapToModel copy the
 * three ids only after the base mapping succeeds. They return false when the base fails or when
 * the object is not a ResourceOrganizationRoleTypeMapping.
 */
using SharedCore.ResourcePermissions.Model;
using SharedCore.Storage.BaseSQLite.Model;
using SQLite;

namespace SharedCore.ResourcePermissions.Storage.SQLite
{
    internal class SQLiteResourceOrganizationRoleTypeMapping : SQLiteMappingObject
    {
        /// <summary>
        /// Indexed; every filtered query on this table in PermissionStorage includes ResourceId,
        /// either alone or with OrganizationId.
        /// </summary>
        [Column("ResourceId")]
        [Indexed]
        public string ResourceId { get; set; } = string.Empty;

        [Column("OrganizationId")]
        public string OrganizationId { get; set; } = string.Empty;

        [Column("RoleTypeId")]
        public string RoleTypeId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is ResourceOrganizationRoleTypeMapping mapping)
            {
                // The three ids are copied as given, without lowercasing; case is handled only in
                // the storage predicates.
                ResourceId = mapping.ResourceId;
                OrganizationId = mapping.OrganizationId;
                RoleTypeId = mapping.RoleTypeId;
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

            if (modelObject is ResourceOrganizationRoleTypeMapping mapping)
            {
                mapping.ResourceId = ResourceId;
                mapping.OrganizationId = OrganizationId;
                mapping.RoleTypeId = RoleTypeId;
                return true;
            }

            return false;
        }
    }
}
