/*
 * Persists time-and-attendance model objects (NFC tags, planned and performed activities,
 * services, comments, ordered-service mappings and arrival reports) through the storage helper.
 * Each method names a SQLite entity type as the first generic argument and the model type as the
 * second. It then awaits either a per-object insert-or-update or, for collections, a bulk insert.
 * Every method returns true once that awaited call completes, so a failure surfaces as an
 * exception from the task rather than as a false result. The methods share no state beyond the
 * storage and logger they call, and need no call order.
 */
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;
using SQLiteEntities = DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model;
using SQLiteEntitiesReports = DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.Reports;

using SharedCore.Logging;
using System.Collections.Generic;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage
{
    internal partial class SQLiteStorage : DigitalKey.Storage.SQLiteStorage
    {
        /// <summary>
        /// Collections take the bulk path instead of one insert-or-update per item. The count is
        /// read for the log first, so a null collection throws here before anything reaches
        /// storage.
        /// </summary>
        public async Task<bool> StoreNFCTags(NFCTagCollection nfcTags)
        {
            Logger.Debug(DEBUG_TAG, "Storing NFCTags (count: " + nfcTags.Count + ")");
            
            await storage.BulkInsertObjects<SQLiteEntities.SQLiteNFCTag, NFCTag>(nfcTags);
            
            return true;
        }

        public async Task<bool> StorePerformedSpecifiedTime(PerformedSpecifiedTime specifiedTime)
        {
            // Concatenation calls the object's ToString, so the log text is whatever that override
            // yields. A null argument adds nothing to the string rather than throwing at this
            // point.
            Logger.Debug(DEBUG_TAG, "Storing SpecifiedTime" + specifiedTime);
            
            await storage.InsertOrUpdateObject<SQLiteEntities.SQLitePerformedSpecifiedTime, PerformedSpecifiedTime>(specifiedTime);
            // True is returned unconditionally after the await, so callers cannot tell an insert
            // from an update.
            return true;
        }

        public async Task<bool> StorePlannedClientActivity(PlannedClientActivity plannedClientActivity)
        {
            Logger.Debug(DEBUG_TAG, "Storing planned client activity " + plannedClientActivity);
            
            await storage.InsertOrUpdateObject<SQLiteEntities.SQLitePlannedClientActivity, PlannedClientActivity>(plannedClientActivity);
            return true;
        }

        public async Task<bool> StorePlannedClientActivityComments(PlannedClientActivityCommentCollection plannedActivityComments)
        {
            Logger.Debug(DEBUG_TAG, $"Storing {plannedActivityComments.Count} PlannedActivityComments");

            await storage.BulkInsertObjects<SQLiteEntities.SQLitePlannedClientActivityComment, PlannedClientActivityComment>(plannedActivityComments);
            
            return true;
        }

        public async Task<bool> StorePlannedResourceActivity(PlannedResourceActivity plannedResourceActivity)
        {
            Logger.Debug(DEBUG_TAG, "Storing planned resource activity " + plannedResourceActivity);
            
            await storage.InsertOrUpdateObject<SQLiteEntities.SQLitePlannedResourceActivity, PlannedResourceActivity>(plannedResourceActivity);
            return true;
        }

        public async Task<bool> StorePlannedService(PlannedService plannedService)
        {
            Logger.Debug(DEBUG_TAG, "Storing planned service " + plannedService);
            
            await storage.InsertOrUpdateObject<SQLiteEntities.SQLitePlannedService, PlannedService>(plannedService);
            return true;
        }

        public async Task<bool> StorePerformedClientActivity(PerformedClientActivity activity)
        {
            Logger.Debug(DEBUG_TAG, "Storing client activity with id " + activity);
            
            await storage.InsertOrUpdateObject<SQLiteEntities.SQLitePerformedClientActivity, PerformedClientActivity>(activity);
            return true;
        }

        public async Task<bool> StorePerformedResourceActivity(PerformedResourceActivity activity)
        {
            Logger.Debug(DEBUG_TAG, "Storing performed resource activity with id " + activity);
            
            await storage.InsertOrUpdateObject<SQLiteEntities.SQLitePerformedResourceActivity, PerformedResourceActivity>(activity);
            return true;
        }

        /// <summary>
        /// Unlike the other bulk stores, this one writes no debug line, so an empty or large batch
        /// leaves no trace in the log.
        /// </summary>
        public async Task<bool> StoreClientOrderedServiceMappings(List<ClientOrderedServiceMapping> orderdServiceMappings)
        {
            await storage.BulkInsertObjects<SQLiteEntities.SQLiteClientOrderedServiceMapping, ClientOrderedServiceMapping>(orderdServiceMappings);

            return true;
        }

        public async Task<bool> StoreArrivedNFCReport(ArrivedNFCReport reportObject)
        {
            // Both report stores pass an explicit null second argument to the insert-or-update
            // call, which the other single-object stores leave out.
            await storage.InsertOrUpdateObject<SQLiteEntitiesReports.SQLiteArrivedNFCReport, ArrivedNFCReport>(reportObject, null);

            return true;
        }

        public async Task<bool> StoreArrivedBluetoothTagReport(ArrivedBluetoothTagReport reportObject)
        {
            await storage.InsertOrUpdateObject<SQLiteEntitiesReports.SQLiteArrivedBluetoothTagReport, ArrivedBluetoothTagReport>(reportObject, null);

            return true;
        }
    }
}
