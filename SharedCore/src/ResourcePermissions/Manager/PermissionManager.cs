/*
 * Keeps its own PermissionStorage over the shared SQLite storage and answers permission checks
 * from what is stored there. Data comes in three ways. SetPermissions brings the server's
 * permissions, role types and role-to-permission mappings. SetResourceRoleTypeMappings brings the
 * role types each resource holds per organisation, and UpdateResourceRoleTypeMappings adds one
 * such mapping at a time. RegisterPermission adds local permissions with their defaults. Each of
 * ClearPermissions, SetPermissions, SetResourceRoleTypeMappings and UpdateResourceRoleTypeMappings
 * raises PermissionsChanged once after writing; RegisterPermission does not. Initialize does no
 * work and returns true.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.ResourcePermissions.Model;
using SharedCore.ResourcePermissions.Storage;
using SharedCore.Storage.BaseSQLite;

namespace SharedCore.ResourcePermissions.Manager
{
    /// <summary>
    /// Answers whether a resource holds a permission in an organisation: granted when one of the
    /// resource's role types there maps to it. A permission the server does not list keeps the
    /// default it was registered with; one the server lists (stored with default off) needs a role.
    /// </summary>
    public class PermissionManager : IPermissionManager
    {
        private const string DEBUG_TAG = "PermissionManager";

        private readonly PermissionStorage storage;

        public event EventHandler PermissionsChanged;

        public PermissionManager(IBaseSQLiteStorage baseStorage)
        {
            storage = new PermissionStorage(baseStorage);
        }

        public Task<bool> Initialize()
        {
            Logger.Debug(DEBUG_TAG, "Permission manager initialized");
            return Task.FromResult(true);
        }

        /// <summary>
        /// Stores the permission with its default unless the storage already knows it.
        /// </summary>
        public async Task<bool> RegisterPermission(ResourcePermission permission)
        {
            // A stored entry with the same ObjectId wins and true is returned. A second
            // registration with another default therefore changes nothing, and a permission
            // already stored from the server keeps the server's values.
            if (await storage.GetPermissionByObjectId(permission.ObjectId) != null)
            {
                return true;
            }

            Logger.Debug(DEBUG_TAG, $"Registering permission {permission.Name} ({permission.ObjectId}), default {permission.Default}");
            return await storage.StorePermission(permission);
        }

        public async Task<bool> HasPermission(ResourcePermission permission, string resourceId, string organisationId)
        {
            // Role types are tried in the order the storage returns them. The first one whose
            // permission list contains this ObjectId grants the permission, and the ObjectIds are
            // compared ignoring case.
            foreach (var roleType in await storage.GetRoleTypesForResource(resourceId, organisationId))
            {
                var permissions = await storage.GetPermissionsForRoleType(roleType.ObjectId);

                if (permissions.Any(x => string.Equals(x.ObjectId, permission.ObjectId, StringComparison.OrdinalIgnoreCase)))
                {
                    Logger.Debug(DEBUG_TAG, $"Permission {permission.Name} granted to {resourceId} by role type {roleType.Name} ({roleType.ObjectId})");
                    return true;
                }
            }

            // When no role grants the permission, the stored default decides. A permission that
            // was never stored falls back to the Default of the object passed in.
            var stored = await storage.GetPermissionByObjectId(permission.ObjectId);
            var result = stored?.Default ?? permission.Default;
            Logger.Debug(DEBUG_TAG, $"Permission {permission.Name} not granted by a role of {resourceId}, default {result}");
            return result;
        }

        public async Task ClearPermissions()
        {
            await storage.ClearStorage();
            OnPermissionsChanged();
        }

        public async Task SetPermissions(ResourcePermissionCollection supportedPermissions, RoleTypeCollection roleTypes, RoleTypePermissionMappingCollection roleTypePermissionMappings)
        {
            Logger.Info(DEBUG_TAG, $"Setting {supportedPermissions.Count} permissions, {roleTypes.Count} role types and {roleTypePermissionMappings.Count} role type permissions");

            // Clears first, so the three new lists replace what was stored instead of being added
            // to it.
            await storage.ClearPermissionsAndRoleTypes();
            await storage.StorePermissions(supportedPermissions);
            await storage.StoreRoleTypes(roleTypes);
            await storage.StoreRoleTypePermissionMappings(roleTypePermissionMappings);

            OnPermissionsChanged();
        }

        public async Task SetResourceRoleTypeMappings(ResourceOrganizationRoleTypeMappingCollection resourceOrganizationRoleTypeMappings)
        {
            Logger.Info(DEBUG_TAG, $"Setting {resourceOrganizationRoleTypeMappings.Count} resource role types");

            // Removes every resource role mapping before storing the new set, so the collection
            // passed in becomes the full set.
            await storage.RemoveAllResourceOrganizationRoleTypeMappings();
            await storage.StoreResourceOrganizationRoleTypeMappings(resourceOrganizationRoleTypeMappings);

            OnPermissionsChanged();
        }

        public async Task UpdateResourceRoleTypeMappings(string resourceId, string organizationId, string roleTypeId)
        {
            // Stores this single mapping without removing the others first, unlike
            // SetResourceRoleTypeMappings.
            await storage.StoreResourceOrganizationRoleTypeMapping(new ResourceOrganizationRoleTypeMapping
            {
                ResourceId = resourceId,
                OrganizationId = organizationId,
                RoleTypeId = roleTypeId
            });

            OnPermissionsChanged();
        }

        private void OnPermissionsChanged()
        {
            // With no subscribers, nothing is raised.
            PermissionsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
