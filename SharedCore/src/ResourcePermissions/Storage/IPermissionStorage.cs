/*
 * Persistence for the permission model: permissions, role types, mappings from role types to
 * permissions, and mappings from resources and organizations to role types. Each of these can be
 * stored singly or as a list and read back by object id or by relation. Most store methods return
 * a bool. The per-resource removal returns an int, while clearing all resource mappings returns
 * nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.ResourcePermissions.Model;

namespace SharedCore.ResourcePermissions.Storage
{
    public interface IPermissionStorage
    {
        /// <summary>
        /// Storage raises its own PermissionsChanged, matching the event of the same name on
        /// IPermissionManager.
        /// </summary>
        event System.EventHandler PermissionsChanged;

        Task<bool> ClearStorage();
        Task<bool> StorePermission(ResourcePermission permission);

        Task<bool> StorePermissions(ResourcePermissionCollection permission);
        Task<ResourcePermission> GetPermissionByObjectId(string id);

        Task<bool> StoreRoleTypes(List<RoleType> roleTypes);
        Task<RoleType> GetRoleTypeByObjectId(string id);

        Task<RoleTypeCollection> GetRoleTypesForResource(string resourceId, string organizationId);

        Task<ResourcePermissionCollection> GetPermissionsForRoleType(string roleTypeId);

        Task<RoleTypePermissionMappingCollection> GetRoleTypePermissionMappingsByRoleTypeId(string roleTypeId);

        Task<bool> StoreRoleTypePermissionMapping(RoleTypePermissionMapping mapping);

        Task<bool> StoreRoleTypePermissionMappings(List<RoleTypePermissionMapping> mappings);

        Task<bool> StoreResourceOrganizationRoleTypeMapping(ResourceOrganizationRoleTypeMapping mapping);
        Task<bool> StoreResourceOrganizationRoleTypeMappings(List<ResourceOrganizationRoleTypeMapping> mappings);
        Task<int> RemoveAllResourceOrganizationRoleTypeMappingsForResource(string resourceId);
        Task RemoveAllResourceOrganizationRoleTypeMappings();
    }
}
