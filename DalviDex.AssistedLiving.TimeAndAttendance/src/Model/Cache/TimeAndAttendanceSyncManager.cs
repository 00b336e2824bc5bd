/*
 * Keeps the time and attendance part of the local database in step with the server. The
 * constructor subscribes to the assisted living sync manager's settings, cache synchronising and
 * cache clear events, so lookups are downloaded when that manager synchronises organisations and
 * data is dropped when it clears. SyncPlannedWorkshifts pulls the user's plan, and
 * ReportWorkshiftsAndActivities pushes work recorded on the device. After each ServerConnection
 * call it reads the StartReported and EndReported flags on the same objects to learn whether the
 * server took the change. Arrival and departure reports go through a separate ReportHandler that
 * is built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server;
using SharedCore.Settings;
using DalviDex.AssistedLiving.Model.Cache;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.TimeAndAttendance.Authorization;
using DalviDex.AssistedLiving.TimeAndAttendance.Server;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Settings;
using OrganizationCollection = DalviDex.AssistedLiving.Model.OrganizationCollection;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model.Cache
{
    /// <summary>
    /// Keeps the time and attendance data in the local cache in step with the server: downloads
    /// services, tasks, categories, note types, NFC tags and planned workshifts, and reports the
    /// workshifts and activities recorded on the device.
    /// </summary>
    internal class TimeAndAttendanceSyncManager : ITimeAndAttendanceSyncManager
    {
        private const string DEBUG_TAG = "TimeAndAttendanceSyncManager";

        private readonly ModelManager modelManager;
        private readonly ISettingsManager settingsManager;
        private readonly ServerConnection serverConnection;
        private readonly ITimeAndAttendanceAuthorization authorization;

        /// <summary>
        /// HasExternalCacheDependency asks the subscribers in turn, and one true answer is enough.
        /// </summary>
        public event TimeAndAttendanceManager.AsyncEventHandler<bool> OnExternalCacheDependecy;
        /// <summary>
        /// Raised at the end of SyncPlannedWorkshifts, after every downloaded workshift has been
        /// stored. It is not reached if the download or a store throws.
        /// </summary>
        public event AsyncEventHandlerHelper.MultiAsyncEventHandler PlannedWorkshiftsUpdated;
        /// <summary>
        /// Raised only when SynchronizeTimeAndAttendanceCache gets past its permission check and
        /// finishes all of its downloads.
        /// </summary>
        public event AsyncEventHandlerHelper.MultiAsyncEventHandler CacheUpdated;

        internal TimeAndAttendanceSyncManager(
            IAssistedLivingSyncManager assistedLivingSyncManager,
            ITimeAndAttendanceAuthorization timeAndAttendanceAuthorization,
            ModelManager model,
            ISettingsManager settings,
            ServerConnection server,
            IConnectionStatusManager connectionStatus)
        {
            modelManager = model;
            settingsManager = settings;
            serverConnection = server;
            authorization = timeAndAttendanceAuthorization;

            // OnCacheSynchronizing hands over the organisations that were just synced, and their
            // ids choose which NFC tags are downloaded.
            assistedLivingSyncManager.OnSettingsSynced += AssistedLivingSyncManager_OnSettingsSynced;
            assistedLivingSyncManager.OnCacheSynchronizing += AssistedLivingSyncManager_OnCacheSynchronizing;
            assistedLivingSyncManager.OnCacheClear += AssistedLivingSyncManager_OnClearCache;
            assistedLivingSyncManager.OnFullCacheClear += AssistedLivingSyncManager_OnFullCacheClear;

            // The report handler shares this model manager and server connection, so reports use
            // the same database and connection as workshifts.
            ReportHandler = new TimeAndAttendanceReportHandler(model, server, connectionStatus);
        }

        internal IReportHandler ReportHandler { get; }

        /// <summary>
        /// Downloads the current user's planned workshifts with their planned client activities and
        /// stores them, then raises PlannedWorkshiftsUpdated. Planned workshifts are only added or
        /// updated here, never removed.
        /// </summary>
        public async Task SyncPlannedWorkshifts()
        {
            Logger.Info(DEBUG_TAG, "Starting to Sync PlannedWorkshifts");
            // The user and organisation ids are read from authorization at call time, so each sync
            // fetches the plan of whoever is current then.
            var response = await serverConnection.GetPlannedWorkshifts(authorization.CurrentUserId, authorization.CurrentOrganizationId);

            foreach (var jsonPlannedWorkshift in response.PlannedWorkShifts)
            {
                var plannedWorkshift = serverConnection.Mapper.MapToModel<JsonPlannedWorkshift, PlannedWorkshift>(jsonPlannedWorkshift);
                // Each workshift is stored before its activities, and the activities take its
                // ObjectId as their WorkshiftId.
                await modelManager.StorePlannedWorkshift(plannedWorkshift);

                foreach (var jsonPlannedClientActivity in jsonPlannedWorkshift.PlannedClientActivities)
                {
                    var plannedClientActivity = serverConnection.Mapper.MapToModel<JsonPlannedClientActivities, PlannedClientActivity>(jsonPlannedClientActivity);
                    plannedClientActivity.WorkshiftId = plannedWorkshift.ObjectId;
                    // A visit already started or ended on this device keeps its local state and
                    // completion.
                    var storedPlannedClientActivity = await modelManager.GetPlannedClientActivityById(plannedClientActivity.ObjectId);
                    // Example: an activity already started here as Ongoing, then downloaded again,
                    // keeps Ongoing and its IsCompleted value. Its other mapped fields, such as
                    // name and times, come from the server.
                    if (storedPlannedClientActivity != null)
                    {
                        plannedClientActivity.CurrentState = storedPlannedClientActivity.CurrentState;
                        plannedClientActivity.IsCompleted = storedPlannedClientActivity.IsCompleted;
                    }
                    await modelManager.StorePlannedClientActivity(plannedClientActivity);
                    // The server's service ids replace the stored ones rather than being merged
                    // with them, so an empty list leaves the activity with no planned services.
                    await modelManager.ReplacePlannedServices(plannedClientActivity.ObjectId, jsonPlannedClientActivity.Services);
                }
            }
            Logger.Info(DEBUG_TAG, $"Synced {response.PlannedWorkShifts.Count} PlannedWorkshifts");

            await AsyncEventHandlerHelper.InvokeAllAsync(PlannedWorkshiftsUpdated);
        }

        /// <summary>
        /// Sends what is recorded on the device and not yet answered by the server: workshift
        /// starts, the starts, ends and edits of their activities, then workshift ends. A
        /// workshift's activities are only sent once the server has its start.
        /// </summary>
        /// <returns>True when nothing is left to send.</returns>
        internal async Task<bool> ReportWorkshiftsAndActivities()
        {
            // Starts true and is cleared by anything still unsent. One failure makes the call
            // return false, but the loop still tries every other item.
            bool everythingReported = true;
            foreach (var workshift in await modelManager.GetWorkshiftsNotFullyReported())
            {
                // Deleted workshifts are skipped without clearing the result, so they never make
                // it false.
                if (workshift.State == WorkshiftState.Deleted)
                {
                    continue;
                }

                if (!workshift.StartReported)
                {
                    await serverConnection.StartWorkshift(workshift, modelManager);
                    // The flag on the same object is checked again after the call. If the start is
                    // still unreported, this workshift's activities and end wait for a later run.
                    if (!workshift.StartReported)
                    {
                        everythingReported = false;
                        continue;
                    }
                }

                foreach (var clientActivity in await modelManager.GetPerformedClientActivitiesByWorkshiftId(workshift.ObjectId))
                {
                    // Using &= means every activity is still tried after one fails, instead of
                    // stopping at the first failure.
                    everythingReported &= await ReportClientActivity(clientActivity);
                }
                foreach (var resourceActivity in await modelManager.GetPerformedResourceActivitiesByWorkshiftId(workshift.ObjectId))
                {
                    everythingReported &= await ReportResourceActivity(resourceActivity);
                }

                // An activity start answered with NotFound clears the workshift's StartReported in
                // the database, so the end waits until the start has been sent again.
                var storedWorkshift = await modelManager.GetWorkshiftById(workshift.ObjectId);
                // A workshift still running, with no EndTime, changes nothing here. A stored copy
                // that is missing also changes nothing.
                if (storedWorkshift != null && storedWorkshift.StartReported && storedWorkshift.EndTime.HasValue && !storedWorkshift.EndReported)
                {
                    await serverConnection.EndWorkshift(storedWorkshift, modelManager);
                    // EndReported on the stored copy, read after the call, tells whether the end
                    // went through.
                    everythingReported &= storedWorkshift.EndReported;
                }
                else if (storedWorkshift != null && !storedWorkshift.StartReported)
                {
                    // The start was reset while activities were being reported, so it counts as
                    // unsent and is sent again on the next run.
                    everythingReported = false;
                }
            }
            return everythingReported;
        }

        /// <summary>
        /// Returns true when nothing more needs sending for the activity. A deleted activity counts
        /// as done. A failed start stops before any end is sent. After the start, any state other
        /// than Ended also counts as done, for example Ongoing.
        /// </summary>
        private async Task<bool> ReportClientActivity(PerformedClientActivity clientActivity)
        {
            if (clientActivity.CurrentState == ActivityState.Deleted)
            {
                return true;
            }
            if (!clientActivity.StartReported)
            {
                await serverConnection.StartClientActivity(clientActivity, modelManager);
                if (!clientActivity.StartReported)
                {
                    return false;
                }
            }
            if (clientActivity.CurrentState == ActivityState.Ended)
            {
                // An activity edited after it was ended is sent as an edit.
                var state = clientActivity.EditTime.HasValue
                    ? await serverConnection.EditClientActivity(clientActivity, modelManager)
                    : await serverConnection.EndClientActivity(clientActivity, modelManager);
                // Only a returned Ended counts as unsent. Any other returned state, for example
                // EndedReported or Conflict, counts as done.
                return state != ActivityState.Ended;
            }
            return true;
        }

        /// <summary>
        /// Takes the same steps as ReportClientActivity, using the resource activity calls. A set
        /// EditTime sends an edit instead of an end.
        /// </summary>
        private async Task<bool> ReportResourceActivity(PerformedResourceActivity resourceActivity)
        {
            if (resourceActivity.CurrentState == ActivityState.Deleted)
            {
                return true;
            }
            if (!resourceActivity.StartReported)
            {
                await serverConnection.StartResourceActivity(resourceActivity, modelManager);
                if (!resourceActivity.StartReported)
                {
                    return false;
                }
            }
            if (resourceActivity.CurrentState == ActivityState.Ended)
            {
                var state = resourceActivity.EditTime.HasValue
                    ? await serverConnection.EditResourceActivity(resourceActivity, modelManager)
                    : await serverConnection.EndResourceActivity(resourceActivity, modelManager);
                return state != ActivityState.Ended;
            }
            return true;
        }

        /// <summary>
        /// Removes the workshifts started before the given time that have nothing left to report,
        /// together with their activities.
        /// </summary>
        internal async Task RemoveReportedWorkshiftsOlderThan(DateTime startedBefore)
        {
            foreach (var workshift in await modelManager.GetAllWorkshifts())
            {
                // Example: with startedBefore set to midnight, a workshift started the evening
                // before with both its start and its end reported is removed. One started after
                // midnight, or with either flag unset, stays.
                if (workshift.StartTime < startedBefore && workshift.StartReported && workshift.EndReported)
                {
                    Logger.Info(DEBUG_TAG, $"Removing workshift {workshift.ObjectId} started {workshift.StartTime}");
                    await modelManager.RemoveWorkshiftWithActivities(workshift.ObjectId);
                }
            }
        }

        /// <summary>
        /// Each handler is invoked on its own through GetInvocationList, because invoking a
        /// multicast delegate directly returns only the last handler's result. The loop stops at
        /// the first true, so later handlers are not asked. With no subscribers the answer is
        /// false.
        /// </summary>
        private async Task<bool> HasExternalCacheDependency()
        {
            if (OnExternalCacheDependecy == null)
            {
                return false;
            }
            foreach (TimeAndAttendanceManager.AsyncEventHandler<bool> handler in OnExternalCacheDependecy.GetInvocationList())
            {
                if (await handler())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Downloads the lookups (services, tasks, categories, note types) and the NFC tags of the
        /// given organisations, when time and attendance or a module depending on its cache is
        /// permitted, then raises CacheUpdated.
        /// </summary>
        private async Task SynchronizeTimeAndAttendanceCache(List<string> organizationIDs)
        {
            // If either permission is set, the subscribers are never asked. They are asked only
            // when both permissions are off.
            if (!authorization.Permissions.IsTimeAndAttendanceEnabled && !authorization.Permissions.IsPlannedTimeAndAttendanceEnabled && !await HasExternalCacheDependency())
            {
                Logger.Info(DEBUG_TAG, "Time and attendance not permitted, skipping its cache");
                return;
            }

            Logger.Info(DEBUG_TAG, "Starting to Sync TimeAndAttendance cache");
            var mapper = serverConnection.Mapper;

            // Each response is stored only when it is non-null. A missing response leaves that
            // table as it was, and the remaining downloads still run.
            var services = await serverConnection.GetServices();
            if (services != null)
            {
                await modelManager.StoreServices(services.Services.ConvertAll(s => mapper.MapToModel<JSONService, Service>(s)));
            }
            var serviceCategories = await serverConnection.GetServiceCategories();
            if (serviceCategories != null)
            {
                await modelManager.StoreServiceCategories(serviceCategories.ServiceCategories.ConvertAll(c => mapper.MapToModel<JSONServiceCategory, ServiceCategory>(c)));
            }
            var resourceTasks = await serverConnection.GetResourceTasks();
            if (resourceTasks != null)
            {
                await modelManager.StoreResourceTasks(resourceTasks.ResourceTasks.ConvertAll(t => mapper.MapToModel<JsonResourceTask, ResourceTask>(t)));
            }
            var resourceTaskCategories = await serverConnection.GetResourceTaskCategories();
            if (resourceTaskCategories != null)
            {
                await modelManager.StoreResourceTaskCategories(resourceTaskCategories.ResourceTaskCategories.ConvertAll(c => mapper.MapToModel<JsonResourceTaskCategory, ResourceTaskCategory>(c)));
            }
            var specifiedTimeCategories = await serverConnection.GetSpecifiedTimeCategories();
            if (specifiedTimeCategories != null)
            {
                await modelManager.StoreSpecifiedTimeCategories(specifiedTimeCategories.SpecifiedTimeCategories.ConvertAll(c => mapper.MapToModel<JSONSpecifiedTimeCategory, SpecifiedTimeCategory>(c)));
            }
            var noteTypes = await serverConnection.GetActivityNoteTypes();
            if (noteTypes != null)
            {
                await modelManager.StoreActivityNoteTypes(noteTypes.NoteTypes.ConvertAll(n => mapper.MapToModel<JSONNoteType, ActivityNoteType>(n)));
            }
            // NFC tags are the only download filtered by the ids of the synced organisations.
            var nfcTags = await serverConnection.GetNFCTags(organizationIDs);
            if (nfcTags != null)
            {
                var tags = new NFCTagCollection();
                tags.AddRange(nfcTags.NFCTags.Select(t => mapper.MapToModel<JSONNFCTag, NFCTag>(t)));
                // ModelManager.StoreNFCTags calls ClearCacheData before it stores the tags.
                await modelManager.StoreNFCTags(tags);
            }

            Logger.Info(DEBUG_TAG, "Sync TimeAndAttendance cache completed");
            await AsyncEventHandlerHelper.InvokeAllAsync(CacheUpdated);
        }

        private Task AssistedLivingSyncManager_OnCacheSynchronizing(OrganizationCollection syncedOrganizations)
        {
            // The organisation ids come from the collection the assisted living sync manager has
            // just synchronised.
            return SynchronizeTimeAndAttendanceCache(syncedOrganizations.Select(o => o.ObjectId).ToList());
        }

        /// <summary>
        /// A services display mode the enum does not know is not stored.
        /// </summary>
        private async Task AssistedLivingSyncManager_OnSettingsSynced(JSONSettings eventArgs)
        {
            // Parsing ignores case. A null or unknown mode fails the parse and leaves the stored
            // setting unchanged.
            if (Enum.TryParse<ServicesDisplayMode>(eventArgs.ServicesDisplayMode, true, out var servicesDisplayMode))
            {
                await settingsManager.UpdateCoreSetting(TimeAndAttendanceSettingTypes.ServicesDisplayModeType, servicesDisplayMode);
            }
            // DisplayPlannedTravelTime is stored on every settings sync, whether or not the
            // display mode parsed.
            await settingsManager.UpdateCoreSetting(TimeAndAttendanceSettingTypes.DisplayPlannedTravelTime, eventArgs.DisplayPlannedTravelTime);
        }

        private Task AssistedLivingSyncManager_OnClearCache()
        {
            // A cache clear goes to ClearCacheData, while a full clear goes to ClearAllData, which
            // clears the time and attendance database.
            return modelManager.ClearCacheData();
        }

        private Task AssistedLivingSyncManager_OnFullCacheClear()
        {
            return modelManager.ClearAllData();
        }
    }
}
