/*
 * Stores and reads permissions, role types and the two kinds of mapping through the injected
 * IBaseSQLiteStorage, pairing each model with its SQLite row type. Public store methods write
 * through private row helpers. Each helper upserts with a predicate built from lowercased ids, and
 * the public method then raises PermissionsChanged once per call, so a batch raises it only after
 * its last row. Readers turn a null id into an empty one, lowercase it, and compare it with the
 * lowered stored column. GetRoleTypesForResource and GetPermissionsForRoleType chain a mapping
 * query to one lookup per mapped id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.ResourcePermissions.Model;
using SharedCore.ResourcePermissions.Storage.SQLite;
using SharedCore.Storage.BaseSQLite;

namespace SharedCore.ResourcePermissions.Storage
{
    /// <summary>
    /// Permissions, role types and both kinds of mappings in four tables of the shared SQLite
    /// storage. Ids are compared without regard to case, since the server may write Guids in
    /// either case. Every change raises PermissionsChanged.
    /// </summary>
    public class PermissionStorage : IPermissionStorage
    {
        private const string DEBUG_TAG = "PermissionStorage";

        /// <summary>
        /// Every read and write in this class goes through this storage; the class keeps no rows of
        /// its own.
        /// </summary>
        private readonly IBaseSQLiteStorage storage;

        /// <summary>
        /// Raised by each public store, remove and clear method, even when nothing changed.
        /// ClearPermissionsAndRoleTypes does not raise it on its own.
        /// </summary>
        public event EventHandler PermissionsChanged;

        public PermissionStorage(IBaseSQLiteStorage storage)
        {
            this.storage = storage;
        }

        /// <summary>
        /// Returns true once all clears have completed; there is no try/catch, so an exception from
        /// storage reaches the caller and no event is raised.
        /// </summary>
        public async Task<bool> ClearStorage()
        {
            Logger.Info(DEBUG_TAG, "Clearing permissions, role types and mappings");
            await ClearPermissionsAndRoleTypes();
            // Only this method and RemoveAllResourceOrganizationRoleTypeMappings clear the
            // resource-organisation table.
            await storage.ClearTable<SQLiteResourceOrganizationRoleTypeMapping, ResourceOrganizationRoleTypeMapping>();
            OnPermissionsChanged();
            return true;
        }

        /// <summary>
        /// Empties the permissions, the role types and their permission mappings; the role types
        /// of the resources stay.
        /// </summary>
        internal async Task ClearPermissionsAndRoleTypes()
        {
            // No PermissionsChanged here; ClearStorage raises it after also clearing the resource
            // mappings.
            await storage.ClearTable<SQLitePermission, ResourcePermission>();
            await storage.ClearTable<SQLiteRoleType, RoleType>();
            await storage.ClearTable<SQLiteRoleTypePermissionMapping, RoleTypePermissionMapping>();
        }

        public async Task<bool> StorePermission(ResourcePermission permission)
        {
            await StorePermissionRow(permission);
            OnPermissionsChanged();
            return true;
        }

        public async Task<bool> StorePermissions(ResourcePermissionCollection permissions)
        {
            // A null collection throws before any row is written. If one row throws part way, the
            // earlier rows stay written and no event is raised. An empty collection still raises
            // the event.
            foreach (var permission in permissions)
            {
                await StorePermissionRow(permission);
            }

            OnPermissionsChanged();
            return true;
        }

        public Task<ResourcePermission> GetPermissionByObjectId(string id)
        {
            // A null id becomes empty, so ToLowerInvariant cannot throw.
            var lowerId = (id ?? string.Empty).ToLowerInvariant();
            // Example: asking for "ABC-1" compares "abc-1" with each stored ObjectId lowered, so a
            // row saved as "Abc-1" is found.
            return storage.FindAndExtractObject<SQLitePermission, ResourcePermission>(x => x.ObjectId.ToLower() == lowerId);
        }

        public async Task<bool> StoreRoleTypes(List<RoleType> roleTypes)
        {
            foreach (var roleType in roleTypes)
            {
                // A null ObjectId throws here. The predicate matches a stored row in any case, so
                // "X1" and "x1" address the same row.
                var lowerId = roleType.ObjectId.ToLowerInvariant();
                await storage.InsertOrUpdateObject<SQLiteRoleType, RoleType>(roleType, x => x.ObjectId.ToLower() == lowerId);
            }

            OnPermissionsChanged();
            return true;
        }

        public Task<RoleType> GetRoleTypeByObjectId(string id)
        {
            var lowerId = (id ?? string.Empty).ToLowerInvariant();
            return storage.FindAndExtractObject<SQLiteRoleType, RoleType>(x => x.ObjectId.ToLower() == lowerId);
        }

        /// <summary>
        /// A role type named by a mapping but not stored is returned with its id only.
        /// </summary>
        public async Task<RoleTypeCollection> GetRoleTypesForResource(string resourceId, string organizationId)
        {
            var lowerResourceId = (resourceId ?? string.Empty).ToLowerInvariant();
            var lowerOrganizationId = (organizationId ?? string.Empty).ToLowerInvariant();
            // Both ids must match, each compared after lowering.
            var mappings = await storage.FindAndExtractObjects<SQLiteResourceOrganizationRoleTypeMapping, ResourceOrganizationRoleTypeMapping, ResourceOrganizationRoleTypeMappingCollection>(
                x => x.ResourceId.ToLower() == lowerResourceId && x.OrganizationId.ToLower() == lowerOrganizationId);

            var roleTypes = new RoleTypeCollection();

            // Distinct with OrdinalIgnoreCase keeps the first spelling it meets, so mappings
            // naming "Ab" and "aB" yield one role type.
            foreach (var roleTypeId in mappings.Select(x => x.RoleTypeId).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                // Each distinct id costs one separate lookup, so the result always holds exactly
                // one entry per distinct id, in mapping order.
                roleTypes.Add(await GetRoleTypeByObjectId(roleTypeId) ?? new RoleType { ObjectId = roleTypeId });
            }

            return roleTypes;
        }

        /// <summary>
        /// A permission named by a mapping but not stored is returned with its id only.
        /// </summary>
        public async Task<ResourcePermissionCollection> GetPermissionsForRoleType(string roleTypeId)
        {
            var permissions = new ResourcePermissionCollection();

            // Unlike GetRoleTypesForResource, nothing is de-duplicated here: each mapping row
            // yields one entry, in the order storage returns them.
            foreach (var mapping in await GetRoleTypePermissionMappingsByRoleTypeId(roleTypeId))
            {
                var permission = await GetPermissionByObjectId(mapping.PermissionId);

                if (permission == null)
                {
                    // The Id follows the same rule as SQLitePermission.MapToModel: a parsable Guid
                    // string gives that Guid, while "not-a-guid" or a null id gives Guid.Empty.
                    permission = new ResourcePermission { ObjectId = mapping.PermissionId, Id = Guid.TryParse(mapping.PermissionId, out var id) ? id : Guid.Empty };
                }

                permissions.Add(permission);
            }

            return permissions;
        }

        public Task<RoleTypePermissionMappingCollection> GetRoleTypePermissionMappingsByRoleTypeId(string roleTypeId)
        {
            // A null role type id becomes empty before lowering, as in the other readers.
            var lowerId = (roleTypeId ?? string.Empty).ToLowerInvariant();
            return storage.FindAndExtractObjects<SQLiteRoleTypePermissionMapping, RoleTypePermissionMapping, RoleTypePermissionMappingCollection>(x => x.RoleTypeId.ToLower() == lowerId);
        }

        public async Task<bool> StoreRoleTypePermissionMapping(RoleTypePermissionMapping mapping)
        {
            await StoreRoleTypePermissionMappingRow(mapping);
            OnPermissionsChanged();
            return true;
        }

        public async Task<bool> StoreRoleTypePermissionMappings(List<RoleTypePermissionMapping> mappings)
        {
            // As in StorePermissions, the event fires once after the loop. A failure part way
            // leaves the earlier rows written and raises no event.
            foreach (var mapping in mappings)
            {
                await StoreRoleTypePermissionMappingRow(mapping);
            }

            OnPermissionsChanged();
            return true;
        }

        /// <summary>
        /// A resource holds one role type per organisation, so this replaces the one stored for
        /// the pair.
        /// </summary>
        public async Task<bool> StoreResourceOrganizationRoleTypeMapping(ResourceOrganizationRoleTypeMapping mapping)
        {
            await StoreResourceOrganizationRoleTypeMappingRow(mapping);
            OnPermissionsChanged();
            return true;
        }

        public async Task<bool> StoreResourceOrganizationRoleTypeMappings(List<ResourceOrganizationRoleTypeMapping> mappings)
        {
            foreach (var mapping in mappings)
            {
                await StoreResourceOrganizationRoleTypeMappingRow(mapping);
            }

            OnPermissionsChanged();
            return true;
        }

        public async Task<int> RemoveAllResourceOrganizationRoleTypeMappingsForResource(string resourceId)
        {
            var lowerId = (resourceId ?? string.Empty).ToLowerInvariant();
            // Returns the count FindAndRemoveObjects reports; the event is raised even when that
            // count is zero.
            var removed = await storage.FindAndRemoveObjects<SQLiteResourceOrganizationRoleTypeMapping, ResourceOrganizationRoleTypeMapping>(x => x.ResourceId.ToLower() == lowerId);
            OnPermissionsChanged();
            return removed.Count;
        }

        public async Task RemoveAllResourceOrganizationRoleTypeMappings()
        {
            // Clears the same table as ClearStorage, but leaves the permissions, role types and
            // their mappings.
            await storage.ClearTable<SQLiteResourceOrganizationRoleTypeMapping, ResourceOrganizationRoleTypeMapping>();
            OnPermissionsChanged();
        }

        private Task StorePermissionRow(ResourcePermission permission)
        {
            // The predicate is the upsert key: a stored row whose ObjectId lowers to the same
            // string is matched. A null ObjectId throws before storage is touched.
            var lowerId = permission.ObjectId.ToLowerInvariant();
            return storage.InsertOrUpdateObject<SQLitePermission, ResourcePermission>(permission, x => x.ObjectId.ToLower() == lowerId);
        }

        private Task StoreRoleTypePermissionMappingRow(RoleTypePermissionMapping mapping)
        {
            // The key is the pair of ids, so a role type can map to many permissions. Example:
            // storing (R1, P1) and then (r1, p1) matches the same row.
            var lowerRoleTypeId = mapping.RoleTypeId.ToLowerInvariant();
            var lowerPermissionId = mapping.PermissionId.ToLowerInvariant();
            return storage.InsertOrUpdateObject<SQLiteRoleTypePermissionMapping, RoleTypePermissionMapping>(mapping,
                x => x.RoleTypeId.ToLower() == lowerRoleTypeId && x.PermissionId.ToLower() == lowerPermissionId);
        }

        private Task StoreResourceOrganizationRoleTypeMappingRow(ResourceOrganizationRoleTypeMapping mapping)
        {
            // The key is the resource and the organisation, without the role type. Example:
            // storing (Res, Org, A) and then (res, org, B) matches the first row whatever role
            // type it holds.
            var lowerResourceId = mapping.ResourceId.ToLowerInvariant();
            var lowerOrganizationId = mapping.OrganizationId.ToLowerInvariant();
            return storage.InsertOrUpdateObject<SQLiteResourceOrganizationRoleTypeMapping, ResourceOrganizationRoleTypeMapping>(mapping,
                x => x.ResourceId.ToLower() == lowerResourceId && x.OrganizationId.ToLower() == lowerOrganizationId);
        }

        private void OnPermissionsChanged()
        {
            // Handlers run synchronously on the calling thread, before the store method returns.
            PermissionsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
