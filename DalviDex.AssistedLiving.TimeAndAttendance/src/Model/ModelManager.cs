/*
 * Extends the shared assisted living ModelManager with time and attendance data, passing nearly
 * every call to a SQLiteStorage built over the same base storage. Most members forward a single
 * call. The others combine several storage calls. Removing a workshift cascades to its activities
 * and to what was recorded on them. The replace methods remove the old rows, then store the new
 * ones. Lookups through mapping rows turn service ids into services and drop ids with no stored
 * service. The report methods choose a table by the report's runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.Settings;
using SharedCore.Storage.BaseSQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;
using DalviDex.AssistedLiving.TimeAndAttendance.Storage;
using Report = DalviDex.AssistedLiving.Model.Reports.Report;
using ReportCollection = DalviDex.AssistedLiving.Model.Reports.ReportCollection<DalviDex.AssistedLiving.Model.Reports.Report>;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Gives the time and attendance requests, workspace and sync access to the time and
    /// attendance data in the shared database.
    /// </summary>
    public class ModelManager : DalviDex.AssistedLiving.Model.ModelManager
    {
        const string DEBUG_TAG = "ModelManager";

        /// <summary>
        /// Has no access modifier, so it is private, and callers reach the tables only through
        /// these methods.
        /// </summary>
        SQLiteStorage Storage { get; set; }

        public ModelManager(IBaseSQLiteStorage baseSQLiteStorage, ISettingsManager settings) : base(baseSQLiteStorage, settings)
        {
            // This wraps the same base storage that is passed to the base class, so both work on
            // one database.
            Storage = new SQLiteStorage(baseSQLiteStorage);
        }

        #region Storage

        internal Task<bool> Initialize()
        {
            return Storage.Initialize();
        }

        /// <summary>
        /// There are two levels of clearing: ClearAllData clears the database, while ClearCacheData
        /// clears only the cache data. The sync manager maps its full clear and its cache clear to
        /// these two.
        /// </summary>
        internal Task<bool> ClearAllData()
        {
            return Storage.ClearDatabase();
        }

        internal Task<bool> ClearCacheData()
        {
            return Storage.ClearCacheData();
        }

        #endregion

        #region Workshifts

        public Task<PerformedWorkshift> GetWorkshiftById(string workshiftId)
        {
            return Storage.GetWorkshiftById(workshiftId);
        }

        public Task<bool> StoreWorkshift(PerformedWorkshift workshift)
        {
            return Storage.StoreWorkshift(workshift);
        }

        public Task<WorkshiftCollection> GetWorkshiftsByResourceId(string resourceId)
        {
            return Storage.GetWorkshiftsByResourceId(resourceId);
        }

        /// <summary>
        /// The sync manager walks this list to report workshift starts, activities and ends.
        /// </summary>
        internal Task<WorkshiftCollection> GetWorkshiftsNotFullyReported()
        {
            return Storage.GetWorkshiftsNotFullyReported();
        }

        /// <summary>
        /// Returns workshifts whether reported or not. RemoveReportedWorkshiftsOlderThan filters
        /// them itself by start time and both reported flags.
        /// </summary>
        internal Task<WorkshiftCollection> GetAllWorkshifts()
        {
            return Storage.GetAllWorkshifts();
        }

        /// <summary>
        /// Removes a performed workshift with its performed activities and what was recorded on
        /// them.
        /// </summary>
        internal async Task RemoveWorkshiftWithActivities(string workshiftId)
        {
            // Child rows are removed before their parent. For each client activity, its notes,
            // provided services and performed specified times go first, then the activity itself.
            // Resource activity rows are removed on their own, and the workshift row goes last.
            foreach (var clientActivity in await Storage.GetPerformedClientActivitiesByWorkshiftId(workshiftId))
            {
                await Storage.RemoveActivityNotesByActivityId(clientActivity.ObjectId);
                await Storage.RemoveProvidedServicesByClientActivityId(clientActivity.ObjectId);
                await Storage.RemovePerformedSpecifiedTimesByPerformedClientActivityId(clientActivity.ObjectId);
                await Storage.RemovePerformedClientActivityById(clientActivity.ObjectId);
            }
            foreach (var resourceActivity in await Storage.GetPerformedResourceActivitiesByWorkshiftId(workshiftId))
            {
                await Storage.RemovePerformedResourceActivityById(resourceActivity.ObjectId);
            }
            await Storage.RemoveWorkshiftById(workshiftId);
        }

        #endregion

        #region Planned workshifts

        internal Task<bool> StorePlannedWorkshift(PlannedWorkshift plannedWorkshift)
        {
            return Storage.StorePlannedWorkshift(plannedWorkshift);
        }

        /// <summary>
        /// Replaces the services planned for a planned client activity with the given ones.
        /// </summary>
        internal async Task ReplacePlannedServices(string plannedClientActivityId, List<string> serviceIds)
        {
            // The old rows are removed first, so a service no longer planned on the server
            // disappears. Each id joins the activity id and the service id; for example, activity
            // "a1" with service "s9" gives "a1s9". The same service listed twice repeats that id.
            await Storage.RemovePlannedServicesByPlannedClientActivityId(plannedClientActivityId);
            foreach (var serviceId in serviceIds)
            {
                await Storage.StorePlannedService(new PlannedService
                {
                    ObjectId = plannedClientActivityId + serviceId,
                    PlannedClientActivityId = plannedClientActivityId,
                    ServiceId = serviceId
                });
            }
        }

        #endregion

        #region Lookups

        public Task<ServiceCollection> GetAllServices()
        {
            return Storage.GetAllServices();
        }

        public Task<Service> GetServiceById(string serviceId)
        {
            return Storage.GetServiceById(serviceId);
        }

        public Task<ResourceTaskCollection> GetAllResourceTasks()
        {
            return Storage.GetAllResourceTasks();
        }

        public Task<ResourceTask> GetResourceTaskById(string id)
        {
            return Storage.GetResourceTaskById(id);
        }

        public Task<SpecifiedTimeCategoryCollection> GetAllSpecifiedTimeCategories()
        {
            return Storage.GetAllSpecifiedTimeCategories();
        }

        /// <summary>
        /// These take the lists mapped by SynchronizeTimeAndAttendanceCache and pass them straight
        /// to storage.
        /// </summary>
        internal Task<bool> StoreServices(List<Service> services)
        {
            return Storage.StoreServices(services);
        }

        internal Task<bool> StoreServiceCategories(List<ServiceCategory> serviceCategories)
        {
            return Storage.StoreServiceCategories(serviceCategories);
        }

        internal Task<bool> StoreResourceTasks(List<ResourceTask> resourceTasks)
        {
            return Storage.StoreResourceTasks(resourceTasks);
        }

        internal Task<bool> StoreResourceTaskCategories(List<ResourceTaskCategory> resourceTaskCategories)
        {
            return Storage.StoreResourceTaskCategories(resourceTaskCategories);
        }

        internal Task<bool> StoreSpecifiedTimeCategories(List<SpecifiedTimeCategory> specifiedTimeCategories)
        {
            return Storage.StoreSpecifiedTimeCategories(specifiedTimeCategories);
        }

        internal Task<bool> StoreActivityNoteTypes(List<ActivityNoteType> activityNoteTypes)
        {
            return Storage.StoreActivityNoteTypes(activityNoteTypes);
        }

        /// <summary>
        /// Replaces the stored NFC tags with the given ones.
        /// </summary>
        internal async Task StoreNFCTags(NFCTagCollection nfcTags)
        {
            // This is the same ClearCacheData call that a cache clear from the sync manager
            // triggers, not a removal of tags alone, and it runs before the new tags are stored.
            await Storage.ClearCacheData();
            await Storage.StoreNFCTags(nfcTags);
        }

        /// <summary>
        /// Read through ClientExtensions.ClientNFC, which caches the result on the client,
        /// including a null result.
        /// </summary>
        public Task<NFCTag> GetNFCTagForClient(string clientId)
        {
            return Storage.GetNFCTagForClient(clientId);
        }

        #endregion

        #region Performed activities

        public Task<PerformedClientActivity> GetPerformedClientActivityById(string id)
        {
            return Storage.GetPerformedClientActivityById(id);
        }

        public Task<PerformedClientActivityCollection> GetPerformedClientActivitiesByWorkshiftId(string workshiftId)
        {
            return Storage.GetPerformedClientActivitiesByWorkshiftId(workshiftId);
        }

        public Task<bool> StorePerformedClientActivity(PerformedClientActivity activity)
        {
            return Storage.StorePerformedClientActivity(activity);
        }

        public Task<PerformedResourceActivity> GetPerformedResourceActivityById(string id)
        {
            return Storage.GetPerformedResourceActivityById(id);
        }

        public Task<PerformedResourceActivityCollection> GetPerformedResourceActivitiesByWorkshiftId(string workshiftId)
        {
            return Storage.GetPerformedResourceActivitiesByWorkshiftId(workshiftId);
        }

        public Task<bool> StorePerformedResourceActivity(PerformedResourceActivity activity)
        {
            return Storage.StorePerformedResourceActivity(activity);
        }

        public Task<ActivityNote> GetActivityNoteById(string id)
        {
            return Storage.GetActivityNoteById(id);
        }

        public Task<ActivityNoteCollection> GetActivityNotesByActivityId(string activityId)
        {
            return Storage.GetActivityNotesByActivityId(activityId);
        }

        public Task<ProvidedService> GetProvidedServicesById(string id)
        {
            return Storage.GetProvidedServicesById(id);
        }

        public Task<ProvidedServiceCollection> GetProvidedServicesByClientActivityId(string clientActivityId)
        {
            return Storage.GetProvidedServicesByClientActivityId(clientActivityId);
        }

        public Task<bool> StoreProvidedService(ProvidedService providedService)
        {
            return Storage.StoreProvidedService(providedService);
        }

        public Task<PerformedSpecifiedTime> GetPerformedSpecifiedTimeById(string id)
        {
            return Storage.GetPerformedSpecifiedTimeById(id);
        }

        public Task<PerformedSpecifiedTimeCollection> GetPerformedSpecifiedTimesByPerformedClientActivityId(string clientActivityId)
        {
            return Storage.GetPerformedSpecifiedTimesByPerformedClientActivityId(clientActivityId);
        }

        #endregion

        #region Planned activities

        public Task<PlannedClientActivity> GetPlannedClientActivityById(string id)
        {
            return Storage.GetPlannedClientActivityById(id);
        }

        public Task<PlannedClientActivityCollection> GetPlannedClientActivitiesByPlannedWorkshiftId(string plannedWorkshiftId)
        {
            return Storage.GetPlannedClientActivitiesByPlannedWorkshiftId(plannedWorkshiftId);
        }

        public Task<bool> StorePlannedClientActivity(PlannedClientActivity plannedClientActivity)
        {
            return Storage.StorePlannedClientActivity(plannedClientActivity);
        }

        public Task<PlannedResourceActivity> GetPlannedResourceActivityById(string id)
        {
            return Storage.GetPlannedResourceActivityById(id);
        }

        public Task<PlannedResourceActivityCollection> GetPlannedResourceActivitiesByPlannedWorkshiftId(string plannedWorkshiftId)
        {
            return Storage.GetPlannedResourceActivitiesByPlannedWorkshiftId(plannedWorkshiftId);
        }

        public Task<bool> StorePlannedResourceActivity(PlannedResourceActivity plannedResourceActivity)
        {
            return Storage.StorePlannedResourceActivity(plannedResourceActivity);
        }

        /// <summary>
        /// The services planned for a planned client activity; planned services whose service is
        /// not stored are left out.
        /// </summary>
        public async Task<ServiceCollection> GetPlannedServicesForPlannedClientActivity(string plannedClientActivityId)
        {
            var services = new ServiceCollection();
            // A null or empty id returns an empty collection without touching storage.
            if (string.IsNullOrEmpty(plannedClientActivityId))
            {
                return services;
            }
            // Each planned service needs its own service lookup, so n planned services cost n+1
            // storage reads.
            foreach (var plannedService in await Storage.GetPlannedServicesByPlannedClientActivityId(plannedClientActivityId))
            {
                var service = await Storage.GetServiceById(plannedService.ServiceId);
                if (service != null)
                {
                    services.Add(service);
                }
            }
            return services;
        }

        #endregion

        #region Ordered services

        /// <summary>
        /// The services ordered for a client, as cached by UpdateOrderedServicesForClient.
        /// </summary>
        public async Task<ServiceCollection> GetOrderedServicesForClient(string clientId)
        {
            var services = new ServiceCollection();
            // Mappings whose service is not in the services table are dropped, so a service
            // missing from the last services sync vanishes from the result.
            foreach (var mapping in await Storage.GetClientOrderedServiceMappingsByClientId(clientId))
            {
                var service = await Storage.GetServiceById(mapping.ServiceId);
                if (service != null)
                {
                    services.Add(service);
                }
            }
            return services;
        }

        /// <summary>
        /// Replaces the cached ordered services of a client.
        /// </summary>
        public async Task UpdateOrderedServicesForClient(string clientId, ServiceCollection services)
        {
            // Every existing mapping of the client is removed before the new ones are stored, so
            // an empty collection clears the client's ordered services.
            await Storage.RemoveClientOrderedServiceMappings(await Storage.GetClientOrderedServiceMappingsByClientId(clientId));
            await Storage.StoreClientOrderedServiceMappings(services.Select(s => new ClientOrderedServiceMapping { ClientId = clientId, ServiceId = s.ObjectId }).ToList());
        }

        #endregion

        #region Reports

        /// <summary>
        /// Stores one of the time and attendance reports.
        /// </summary>
        internal Task<bool> StoreReport(Report report)
        {
            // The method is not async, so an unsupported type throws NotSupportedException at the
            // call itself instead of inside the returned Task.
            switch (report)
            {
                case ArrivedNFCReport arrivedNFCReport:
                    return Storage.StoreArrivedNFCReport(arrivedNFCReport);
                case WentNFCReport wentNFCReport:
                    return Storage.StoreWentNFCReport(wentNFCReport);
                case ArrivedBluetoothTagReport arrivedBluetoothTagReport:
                    return Storage.StoreArrivedBluetoothTagReport(arrivedBluetoothTagReport);
                case WentBluetoothTagReport wentBluetoothTagReport:
                    return Storage.StoreWentBluetoothTagReport(wentBluetoothTagReport);
                default:
                    throw new NotSupportedException($"{report.GetType()} is not a time and attendance report");
            }
        }

        internal Task<bool> RemoveReport(Report report)
        {
            // Covers the same four types as StoreReport. Each report is removed from its own table
            // by ObjectId, and anything else throws.
            switch (report)
            {
                case ArrivedNFCReport _:
                    return Storage.RemoveArrivedNFCReportById(report.ObjectId);
                case WentNFCReport _:
                    return Storage.RemoveNFCTagReportById(report.ObjectId);
                case ArrivedBluetoothTagReport _:
                    return Storage.RemoveArrivedBluetoothTagReportById(report.ObjectId);
                case WentBluetoothTagReport _:
                    return Storage.RemoveBluetoothTagReportById(report.ObjectId);
                default:
                    throw new NotSupportedException($"{report.GetType()} is not a time and attendance report");
            }
        }

        /// <summary>
        /// All time and attendance reports not yet sent, oldest first.
        /// </summary>
        internal async Task<ReportCollection> GetAllUnsubmittedReports()
        {
            var reports = new ReportCollection();
            reports.AddRange(await Storage.GetAllUnsynchronizedArrivedNFCReports());
            reports.AddRange(await Storage.GetAllUnsynchronizedWentNFCReports());
            reports.AddRange(await Storage.GetAllUnsynchronizedArrivedBluetoothTagReports());
            reports.AddRange(await Storage.GetAllUnsynchronizedWentBluetoothTagReports());
            // Example: an arrival NFC report created at 08:00 and a departure Bluetooth report
            // created at 07:55 come out with the departure first, even though the arrival table is
            // read first.
            reports.Sort((r1, r2) => r1.Created.CompareTo(r2.Created));
            Logger.Debug(DEBUG_TAG, $"{reports.Count} unsubmitted time and attendance reports");
            return reports;
        }

        #endregion
    }
}
