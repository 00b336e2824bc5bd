/*
 * Manages resource permissions. It sets supported permissions, role types and their permission
 * mappings, and links resources within organisations to role types. It also answers HasPermission
 * for a resource and organisation and raises PermissionsChanged.
 */
using System.Threading.Tasks;
using SharedCore.ResourcePermissions.Model;

namespace SharedCore.ResourcePermissions
{
    public interface IPermissionManager
    {
        event System.EventHandler PermissionsChanged;

        Task ClearPermissions();
        Task<bool> HasPermission(ResourcePermission permission, string resourceId, string organisationId);
        Task<bool> Initialize();
        Task<bool> RegisterPermission(ResourcePermission permission);
        Task SetPermissions(ResourcePermissionCollection supportedPermissions, RoleTypeCollection roleTypes, RoleTypePermissionMappingCollection roleTypePermissionMappings);
        Task SetResourceRoleTypeMappings(ResourceOrganizationRoleTypeMappingCollection resourceOrganizationRoleTypeMappings);
        Task UpdateResourceRoleTypeMappings(string resourceId, string organizationId, string roleTypeId);
    }
}
