/*
 * Wraps the IBaseSQLiteStorage handed in by a subclass and exposes typed operations over it: each
 * call names a SQLite row type and a model type, and the storage converts between them. Reads
 * return the storage task directly. Writes await the storage call and then return true, so a
 * failed storage call surfaces as an exception rather than as false. None of the store or remove
 * methods opens a transaction. A caller that needs several writes applied together must wrap them
 * in BeginTransaction, then CommitTransaction or RollbackTransaction.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Storage.SQLite.Model;
using DalviDex.AssistedLiving.Storage.SQLite.Model.Reports;
using SharedCore.Logging;
using SharedCore.Storage.BaseSQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite
{
    /// <summary>
    /// Base of the assisted-living storage classes (DalviDex.AssistedLiving and DalviDex.AssistedLiving.Communication; DalviDex.AssistedLiving.DigitalKey and DalviDex.AssistedLiving.TimeAndAttendance through DalviDex.AssistedLiving): holds the
    /// shared SQLite storage, the transaction calls, the unsubmitted-report query, and the
    /// organization and group tables.
    /// </summary>
    public abstract class AbstractAssistedLivingStorage
    {
        private const string DEBUG_TAG = "AbstractAssistedLivingStorage";

        /// <summary>
        /// Set once in the constructor and used by every query and write in this class and its
        /// subclasses.
        /// </summary>
        protected readonly IBaseSQLiteStorage storage;

        protected AbstractAssistedLivingStorage(IBaseSQLiteStorage baseSQLiteStorage)
        {
            storage = baseSQLiteStorage;
        }

        /// <summary>
        /// Reports stay in their table until removed after sending, so every row not marked
        /// Submitted is returned.
        /// </summary>
        protected Task<C> FindAndExtractUnsubmittedReports<T, D, C>()
            where T : SQLiteReport, new()
            where D : Report, new()
            where C : List<D>, new()
        {
            // The predicate is tested against the row type T, so it reads the stored Submitted
            // column; matching rows come back as models of type D inside a new C.
            return storage.FindAndExtractObjects<T, D, C>(r => r.Submitted == false);
        }

        public async Task<bool> BeginTransaction()
        {
            await storage.BeginTransaction();
            // The true result carries no information: a failed begin throws out of the await
            // instead of returning false.
            return true;
        }

        public async Task<bool> CommitTransaction()
        {
            await storage.CommitTransaction();
            return true;
        }

        public async Task<bool> RollbackTransaction()
        {
            await storage.RollbackTransaction();
            return true;
        }

        internal Task<OrganizationCollection> GetOrganzations()
        {
            // No predicate is passed, so no filter is applied to the organization rows.
            return storage.FindAndExtractObjects<SQLiteOrganization, Organization, OrganizationCollection>(null);
        }

        internal Task<Organization> GetOrganizationByObjectId(string id)
        {
            return storage.FindAndExtractObject<SQLiteOrganization, Organization>(id);
        }

        internal async Task<bool> StoreOrganization(Organization organization)
        {
            await storage.InsertOrUpdateObject<SQLiteOrganization, Organization>(organization);
            return true;
        }

        /// <summary>
        /// The organization list is authoritative: the table is emptied before the new list is
        /// inserted.
        /// </summary>
        internal async Task<bool> StoreOrganizations(List<Organization> organizations)
        {
            // Count is read before any storage call, so a null list throws here, before the table
            // is cleared.
            Logger.Debug(DEBUG_TAG, $"Storing organizations (count: {organizations.Count})");
            // The clear and the insert are two separate awaited calls. If the insert fails, this
            // method does not undo the clear unless the caller opened a transaction and rolls it
            // back.
            await storage.ClearTable<SQLiteOrganization, Organization>();
            await storage.BulkInsertObjects<SQLiteOrganization, Organization>(organizations);
            return true;
        }

        internal async Task<bool> StoreGroup(Group group)
        {
            await storage.InsertOrUpdateObject<SQLiteGroup, Group>(group);
            return true;
        }

        internal async Task<bool> StoreGroups(GroupCollection groups)
        {
            Logger.Debug(DEBUG_TAG, $"Storing groups (count: {groups.Count})");
            // Unlike StoreOrganizations, existing group rows are not cleared first; the new groups
            // are inserted alongside them.
            await storage.BulkInsertObjects<SQLiteGroup, Group>(groups);
            return true;
        }

        internal Task<Group> GetGroupByObjectId(string id)
        {
            return storage.FindAndExtractObject<SQLiteGroup, Group>(id);
        }

        internal Task<GroupClientMappingCollection> GetGroupClientMappingsByClient(string clientId)
        {
            // Filters the mapping table by client, while GetGroupClientMappingsByGroup filters the
            // same table by group, giving both directions of the group-client link.
            return storage.FindAndExtractObjects<SQLiteGroupClientMapping, GroupClientMapping, GroupClientMappingCollection>(u => u.ClientId == clientId);
        }

        internal Task<GroupClientMappingCollection> GetGroupClientMappingsByGroup(string groupId)
        {
            return storage.FindAndExtractObjects<SQLiteGroupClientMapping, GroupClientMapping, GroupClientMappingCollection>(u => u.GroupId == groupId);
        }

        internal async Task<bool> RemoveGroupClientMappings(List<GroupClientMapping> mappings)
        {
            // Each mapping is removed by its own query on the GroupId and ClientId pair, not on an
            // object id, so a mapping holding just those two values is enough. An empty list makes
            // no storage calls and still returns true.
            foreach (var mapping in mappings)
            {
                // Each removal is awaited before the next one starts, and the lambda uses the
                // mapping from the current iteration.
                await storage.FindAndRemoveObject<SQLiteGroupClientMapping, GroupClientMapping>(u => u.GroupId == mapping.GroupId && u.ClientId == mapping.ClientId);
            }
            return true;
        }

        internal async Task<bool> StoreGroupClientMappings(List<GroupClientMapping> mappings)
        {
            // Only inserts. Replacing a set of mappings means calling RemoveGroupClientMappings
            // first.
            await storage.BulkInsertObjects<SQLiteGroupClientMapping, GroupClientMapping>(mappings);
            return true;
        }

        internal Task<GroupResourceMappingCollection> GetGroupResourceMappingsByResource(string resourceId)
        {
            return storage.FindAndExtractObjects<SQLiteGroupResourceMapping, GroupResourceMapping, GroupResourceMappingCollection>(u => u.ResourceId == resourceId);
        }

        internal Task<GroupResourceMappingCollection> GetGroupResourceMappingsByGroup(string groupId)
        {
            return storage.FindAndExtractObjects<SQLiteGroupResourceMapping, GroupResourceMapping, GroupResourceMappingCollection>(u => u.GroupId == groupId);
        }

        internal async Task<bool> RemoveGroupResourceMappings(List<GroupResourceMapping> mappings)
        {
            // Same pattern as the client mappings: one removal per entry, matched on the GroupId
            // and ResourceId pair.
            foreach (var mapping in mappings)
            {
                await storage.FindAndRemoveObject<SQLiteGroupResourceMapping, GroupResourceMapping>(u => u.GroupId == mapping.GroupId && u.ResourceId == mapping.ResourceId);
            }
            return true;
        }

        internal async Task<bool> StoreGroupResourceMappings(List<GroupResourceMapping> mappings)
        {
            await storage.BulkInsertObjects<SQLiteGroupResourceMapping, GroupResourceMapping>(mappings);
            return true;
        }
    }
}
