/*
 * Keeps an in-memory copy of the signed-in user's ongoing performed workshift and keeps it in step
 * with the local database. The copy holds the workshift, its planned and performed client and
 * resource activities, and the service, task and specified-time catalogs. The constructor
 * subscribes to model-manager insert, update and remove events. Each handler reloads the changed
 * record by id, and UpdateCollections swaps it into the matching list when it belongs to the
 * active workshift; a public event then lets the UI react. Changes to notes, provided services and
 * specified times refresh the owning client activity instead. Server-sent planned-workshift
 * changes are queued under a lock with a single tracked local notification, and cache refreshes or
 * ResetWorkspace drop that queue.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Model;
using EventManager = SharedCore.Model.EventManager;
using SharedCore.Notifications;
using SharedCore.Time;
using SharedResources.Resources;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.TimeAndAttendance.Authorization;
using DalviDex.AssistedLiving.TimeAndAttendance.Comparers;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Cache;
using DalviDex.AssistedLiving.TimeAndAttendance.Notifications.MessageContent;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Workspace
{
    public class WorkspaceManager
    {
        /// <summary>
        /// Tag passed to every Logger call in this class, except the state log in
        /// ClientActivityChanged, which uses its own tag.
        /// </summary>
        private const string DEBUG_TAG = "WorkspaceManager";

        /// <summary>
        /// Held by AddPendingWorkshiftChange so that the duplicate check, the add and the decision
        /// to show a notification run as one step when several server messages arrive together.
        /// </summary>
        protected object pendingWorkshiftLock = new object();
        /// <summary>
        /// Single-slot semaphore awaited by UpdateCollections so that only one handler at a time
        /// performs the remove-then-add swap on a list, even across awaits where a plain lock
        /// cannot be held.
        /// </summary>
        protected SemaphoreSlim UpdateCollectionMutex;
        /// <summary>
        /// Id of the currently displayed pending-change notification. An empty or blank value means
        /// none is shown. AddPendingWorkshiftChange and ReschedulePlannedWorkshiftUpdate set it,
        /// and ClearPendingPlannedWorkshiftChanges resets it.
        /// </summary>
        internal string PlannedWorkshiftPendingChangeNotificationId = string.Empty;

        private readonly ModelManager modelManager;
        private readonly INotificationManager notificationManager;
        private readonly ITimeAndAttendanceAuthorization resourceAuthorization;

        #region Events
        /// <summary>
        /// Raised through OnPlannedWorkshiftChanged, and only while PendingPlannedWorkshiftChanges
        /// holds at least one message.
        /// </summary>
        public event EventHandler<PlannedWorkshiftChangedEventArgs> PendingPlannedWorkshiftAvailable;
        public event EventHandler<PerformedClientActivity> ActiveClientActivityStarted;
        public event EventHandler<PlannedClientActivity> PlannedClientActivityChanged;
        public event EventHandler<string> PlannedClientActivityRemoved;
        public event EventHandler<PlannedResourceActivity> PlannedResourceActivityChanged;
        public event EventHandler<string> PlannedResourceActivityRemoved;
        public event EventHandler<PerformedClientActivity> PerformedClientActivityChanged;
        public event EventHandler<string> PerformedClientActivityRemoved;
        public event EventHandler<PerformedResourceActivity> PerformedResourceActivityChanged;
        public event EventHandler<string> PerformedResourceActivityRemoved;
        public event EventHandler<string> WorkshiftChanged;
        #endregion

        #region Properties
        public ServiceCollection AllServices { get; internal set; }
        public SpecifiedTimeCategoryCollection AllSpecifiedTimesCategories { get; internal set; }
        public ResourceTaskCollection AllResourceTasks { get; internal set; }
        public PerformedWorkshift ActiveWorkshift { get; set; }
        /// <summary>
        /// First performed client activity in the Ongoing or OngoingReported state. It is null when
        /// no workshift is active or none is ongoing, and ClientActivityChanged compares it before
        /// and after an update to detect a start.
        /// </summary>
        public PerformedClientActivity ActiveClientActivity
        {
            get
            {
                // ClientActivities can be replaced through its public setter, so it is checked for
                // null along with the workshift.
                if (ActiveWorkshift == null || ClientActivities == null)
                    return null;

                return ClientActivities.Find(activity => (activity.CurrentState == ActivityState.Ongoing || activity.CurrentState == ActivityState.OngoingReported));
            }

        }
        /// <summary>
        /// Resource-side counterpart of ActiveClientActivity, using the same two states. It is
        /// computed on each read from ResourceActivities rather than stored.
        /// </summary>
        public PerformedResourceActivity ActiveResourceActivity
        {
            get
            {
                if (ActiveWorkshift == null || ResourceActivities == null)
                    return null;

                return ResourceActivities.Find(activity => (activity.CurrentState == ActivityState.Ongoing || activity.CurrentState == ActivityState.OngoingReported));
            }
        }
        public ConcurrentObservableList<PlannedClientActivity> PlannedClientActivities { get; set; }
        public ConcurrentObservableList<PlannedResourceActivity> PlannedResourceActivities { get; set; }
        public ConcurrentObservableList<PerformedClientActivity> ClientActivities { get; set; }
        public ConcurrentObservableList<PerformedResourceActivity> ResourceActivities { get; set; }
        /// <summary>
        /// Queued server updates for the active workshift's planned workshift, with at most one
        /// message per PlannedWorkshiftId; only this class can replace the list itself.
        /// </summary>
        public ConcurrentObservableList<JsonPlannedWorkshiftUpdatedMessage> PendingPlannedWorkshiftChanges { get; private set; }
        #endregion


        /// <summary>
        /// The cache argument is used only to subscribe to its refresh event and is not kept. All
        /// lists are created before any subscription, so handlers never see them null.
        /// </summary>
        internal WorkspaceManager(ITimeAndAttendanceAuthorization authorization, TimeAndAttendanceSyncManager cache, ModelManager model, INotificationManager notifications)
        {
            UpdateCollectionMutex = new SemaphoreSlim(1);
            resourceAuthorization = authorization;
            modelManager = model;
            notificationManager = notifications;

            // A fresh workspace has no active workshift; LoadOngoingWorkshift sets one later.
            ActiveWorkshift = null;

            ClientActivities = new ConcurrentObservableList<PerformedClientActivity>();
            ResourceActivities = new ConcurrentObservableList<PerformedResourceActivity>();
            PlannedClientActivities = new ConcurrentObservableList<PlannedClientActivity>(new ActivityComparer());
            PlannedResourceActivities = new ConcurrentObservableList<PlannedResourceActivity>(new ActivityComparer());
            AllServices = new ServiceCollection();
            AllSpecifiedTimesCategories = new SpecifiedTimeCategoryCollection();
            AllResourceTasks = new ResourceTaskCollection();
            PendingPlannedWorkshiftChanges = new ConcurrentObservableList<Notifications.MessageContent.JsonPlannedWorkshiftUpdatedMessage>();

            // When the cache reloads planned workshifts, every queued pending change and its
            // notification are discarded.
            cache.PlannedWorkshiftsUpdated += Cache_PlannedWorkshiftsUpdated;

            // Any scheduled local notification that fires, including the one set by
            // ReschedulePlannedWorkshiftUpdate, is turned into a PendingPlannedWorkshiftAvailable
            // event, but only if changes are still queued.
            notificationManager.OnScheduledNotificationAlarmTriggered += NotificationManager_OnScheduledNotificationAlarmTriggered;

            // Insert and Update share one handler per type because each handler simply reloads the
            // record by id. Remove has its own handler because the record can no longer be read.
            // Workshifts register no Remove; OnWorkshiftChanged handles a record that has gone
            // missing.
            modelManager.EventManager.ListenFor<PerformedWorkshift>(this, EventManager.EventType.Insert, string.Empty, OnWorkshiftChanged);
            modelManager.EventManager.ListenFor<PerformedWorkshift>(this, EventManager.EventType.Update, string.Empty, OnWorkshiftChanged);
            modelManager.EventManager.ListenFor<PerformedClientActivity>(this, EventManager.EventType.Insert, string.Empty, ClientActivityChanged);
            modelManager.EventManager.ListenFor<PerformedClientActivity>(this, EventManager.EventType.Update, string.Empty, ClientActivityChanged);
            modelManager.EventManager.ListenFor<PerformedClientActivity>(this, EventManager.EventType.Remove, string.Empty, ClientActivityRemoved);
            modelManager.EventManager.ListenFor<PlannedClientActivity>(this, EventManager.EventType.Insert, string.Empty, OnPlannedClientActivityChanged);
            modelManager.EventManager.ListenFor<PlannedClientActivity>(this, EventManager.EventType.Update, string.Empty, OnPlannedClientActivityChanged);
            modelManager.EventManager.ListenFor<PlannedClientActivity>(this, EventManager.EventType.Remove, string.Empty, OnPlannedClientActivityRemoved);
            modelManager.EventManager.ListenFor<PerformedResourceActivity>(this, EventManager.EventType.Insert, string.Empty, ResourceActivityChanged);
            modelManager.EventManager.ListenFor<PerformedResourceActivity>(this, EventManager.EventType.Update, string.Empty, ResourceActivityChanged);
            modelManager.EventManager.ListenFor<PerformedResourceActivity>(this, EventManager.EventType.Remove, string.Empty, ResourceActivityRemoved);
            modelManager.EventManager.ListenFor<PlannedResourceActivity>(this, EventManager.EventType.Insert, string.Empty, OnPlannedResourceActivityChanged);
            modelManager.EventManager.ListenFor<PlannedResourceActivity>(this, EventManager.EventType.Update, string.Empty, OnPlannedResourceActivityChanged);
            modelManager.EventManager.ListenFor<PlannedResourceActivity>(this, EventManager.EventType.Remove, string.Empty, OnPlannedResourceActivityRemoved);
            modelManager.EventManager.ListenFor<ActivityNote>(this, EventManager.EventType.Insert, string.Empty, ActivityNotesChanged);
            modelManager.EventManager.ListenFor<ActivityNote>(this, EventManager.EventType.Update, string.Empty, ActivityNotesChanged);
            modelManager.EventManager.ListenFor<ActivityNote>(this, EventManager.EventType.Remove, string.Empty, ActivityNotesRemoved);
            modelManager.EventManager.ListenFor<ProvidedService>(this, EventManager.EventType.Insert, string.Empty, ProvidedServiceChanged);
            modelManager.EventManager.ListenFor<ProvidedService>(this, EventManager.EventType.Update, string.Empty, ProvidedServiceChanged);
            modelManager.EventManager.ListenFor<ProvidedService>(this, EventManager.EventType.Remove, string.Empty, ProvidedServiceRemoved);
            modelManager.EventManager.ListenFor<PerformedSpecifiedTime>(this, EventManager.EventType.Insert, string.Empty, SpecifiedTimeChanged);
            modelManager.EventManager.ListenFor<PerformedSpecifiedTime>(this, EventManager.EventType.Update, string.Empty, SpecifiedTimeChanged);
            modelManager.EventManager.ListenFor<PerformedSpecifiedTime>(this, EventManager.EventType.Remove, string.Empty, SpecifiedTimeRemoved);
        }


        /// <summary>
        /// Passes the notification's title and message through unchanged as the event text.
        /// </summary>
        private void NotificationManager_OnScheduledNotificationAlarmTriggered(object sender, LocalNotification localNotification)
        {
            OnPlannedWorkshiftChanged(localNotification.Title, localNotification.Message);
        }

        /// <summary>
        /// The work is synchronous, so a completed task is returned to satisfy the cache event's
        /// Task-returning signature.
        /// </summary>
        private Task Cache_PlannedWorkshiftsUpdated()
        {
            ClearPendingPlannedWorkshiftChanges();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reloads the three catalogs one after another, then tells every held activity to drop
        /// data it has cached, so values derived from the old cache are rebuilt.
        /// </summary>
        internal async System.Threading.Tasks.Task OnCacheUpdated()
        {
            Logger.Info(DEBUG_TAG, "Detected updated Cache from CacheManager, Reloading...");
            AllServices = await modelManager.GetAllServices();
            AllResourceTasks = await modelManager.GetAllResourceTasks();
            AllSpecifiedTimesCategories = await modelManager.GetAllSpecifiedTimeCategories();

            InvalidateCachedData();
        }

        internal void InvalidateCachedData()
        {

            // Each loop walks a ToList snapshot, so a model event that adds or removes an activity
            // during the loop cannot break the enumeration.
            foreach(PerformedClientActivity performedClientActivity in ClientActivities.ToList())
            {
                performedClientActivity.InvalidateCachedData();
            }

            foreach(PerformedResourceActivity performedResourceActivity in ResourceActivities.ToList())
            {
                performedResourceActivity.InvalidateCachedData();
            }

            foreach(PlannedClientActivity plannedClientActivity in PlannedClientActivities.ToList())
            {
                plannedClientActivity.InvalidateCachedData();
            }

            foreach (PlannedResourceActivity plannedResourceActivity in PlannedResourceActivities.ToList())
            {
                plannedResourceActivity.InvalidateCachedData();
            }
        }

        /// <summary>
        /// Initialize the workspace
        /// </summary>
        /// <returns></returns>
        public async Task Initialize()
        {
            // Loads the same catalogs as OnCacheUpdated but does not invalidate activity data; it
            // is meant to be awaited before the catalogs are read.
            AllServices = await modelManager.GetAllServices();
            AllResourceTasks = await modelManager.GetAllResourceTasks();
            AllSpecifiedTimesCategories = await modelManager.GetAllSpecifiedTimeCategories();
        }

        /// <summary>
        /// Clear the current list of performed workshift, client activities and planned workshift and updates
        /// </summary>
        public void ResetWorkspace()
        {
            // After the reset, UpdateCollections compares incoming activities against a null
            // workshift. Only activities whose WorkshiftId is also null then pass, so model events
            // stop refilling the lists.
            ActiveWorkshift = null;
            ClientActivities.Clear();
            ResourceActivities.Clear();
            PlannedClientActivities.Clear();
            PlannedResourceActivities.Clear();
            // Also removes any displayed pending-change notification, so it cannot outlive the
            // workspace it referred to.
            ClearPendingPlannedWorkshiftChanges();
        }

        /// <summary>
        /// Called by Localnotification triggered when available, will trigger PlannedWorkshiftAvailable Event.
        /// </summary>
        /// <param name="title">Title for what the update is about.</param>
        /// <param name="mesage">Contents of the update.</param>
        public void OnPlannedWorkshiftChanged(string title, string mesage)
        {
            Logger.Info(DEBUG_TAG, "OnPlannedWorkshiftChanged, checking for listeners");
            // The event fires only when something is actually pending, so a stale or unrelated
            // alarm produces nothing.
            if (PendingPlannedWorkshiftChanges.Count > 0) 
            {
                Logger.Info(DEBUG_TAG, "OnPlannedWorkshiftChanged listeners found, sending event!");
                PendingPlannedWorkshiftAvailable?.Invoke(this, new PlannedWorkshiftChangedEventArgs { Title = title, Message = mesage });
            }
        }

        /// <summary>
        /// Used by the TallyNotificationManger to add pending updates to PlannedWorkshifts to this manager.
        /// </summary>
        /// <param name="updatedPlannedWorkshiftMessage">Message containing the updated PlannedWorkshift data sent from server.</param>
        internal void AddPendingWorkshiftChange(JsonPlannedWorkshiftUpdatedMessage updatedPlannedWorkshiftMessage)
        {
            lock (pendingWorkshiftLock)
            {
                Logger.Info(DEBUG_TAG, $"New pending change for PlannedWorkshift {updatedPlannedWorkshiftMessage.PlannedWorkshiftId}"); ;
                // PlannedId is a string and the message id is converted with ToString before
                // comparing; for example, PlannedId "42" matches a message id of 42. With no
                // active workshift the left side is null and the message is ignored.
                if (ActiveWorkshift?.PlannedId == updatedPlannedWorkshiftMessage.PlannedWorkshiftId.ToString())
                {
                    // A second message for the same planned workshift is dropped and the first one
                    // kept. While ActiveWorkshift stays the same, this means the list holds at
                    // most one message.
                    if (!PendingPlannedWorkshiftChanges.Any(pendingChanges => pendingChanges.PlannedWorkshiftId == updatedPlannedWorkshiftMessage.PlannedWorkshiftId))
                    {
                        PendingPlannedWorkshiftChanges.Add(updatedPlannedWorkshiftMessage);
                        // Only the first queued change shows a notification and raises the event;
                        // later ones are logged while that notification id is still set.
                        if (string.IsNullOrWhiteSpace(PlannedWorkshiftPendingChangeNotificationId))
                        {
                            Logger.Info(DEBUG_TAG, "Triggering LocalNotification and UI-Dialog");
                            // The full message is serialized as the notification payload, and the
                            // returned id is kept so later calls can remove the notification.
                            PlannedWorkshiftPendingChangeNotificationId = notificationManager.DisplayLocalNotification(SharedResource.TextNewPlannedWorkshiftChangePendingTitle, SharedResource.TextNewPlannedWorkshiftChangePendingMessage, NotificationContentType.IN_APP_URI, JsonConvert.SerializeObject(updatedPlannedWorkshiftMessage));
                            // The list was just added to, so the count check inside
                            // OnPlannedWorkshiftChanged passes and the UI dialog event fires at
                            // once.
                            OnPlannedWorkshiftChanged(SharedResource.TextNewPlannedWorkshiftChangePendingTitle, SharedResource.TextNewPlannedWorkshiftChangePendingMessage);
                        }
                        else
                        {
                            Logger.Info(DEBUG_TAG, "LocalNotification for Pending PlannedWorkshift change already active.");
                        }
                    }
                    else
                    {
                        Logger.Info(DEBUG_TAG, "Pending change for this PlannedWorkshift already exists.");
                    }
                }
                else
                {
                    Logger.Info(DEBUG_TAG, "Change not for the current active PlannedWorkshift.");
                }
            }
        }

        /// <summary>
        /// Loads the ongoing workshift and activites for this resource. If theere is no ongoing one, we wont load anything.
        /// </summary>
        /// <returns></returns>
        public async Task LoadOngoingWorkshift()
        {
            // Fetches every workshift of the current user and keeps the first one in an Ongoing or
            // OngoingReported state. If none is found, nothing in the workspace changes.
            WorkshiftCollection workshifts = await modelManager.GetWorkshiftsByResourceId(resourceAuthorization.CurrentUserId);
            var workshift = workshifts.Find(w => w.State == WorkshiftState.Ongoing || w.State == WorkshiftState.OngoingReported);
            if (workshift is object)
            {
                // ignore any workshift older than 2 days
                if ((TimeManager.GetTimeUTC() - workshift.StartTime).TotalHours <= TimeAndAttendanceManager.WorkshiftMaxAgeHours) 
                {
                   
                    Logger.Info(DEBUG_TAG, $"Workshift {workshift.ObjectId}found, loading...");
                    ActiveWorkshift = workshift;

                    // Planned lists are cleared before refilling, but the performed lists below
                    // are appended to without clearing. Call ResetWorkspace first when loading
                    // again to avoid holding each activity twice.
                    PlannedClientActivities.Clear();
                    PlannedResourceActivities.Clear();
                    // Planned activities are fetched by the workshift's PlannedId, while performed
                    // ones are fetched by its ObjectId. This is why UpdateCollections accepts an
                    // activity matching either id.
                    PlannedClientActivities.AddRange(await modelManager.GetPlannedClientActivitiesByPlannedWorkshiftId(workshift.PlannedId));
                    PlannedResourceActivities.AddRange(await modelManager.GetPlannedResourceActivitiesByPlannedWorkshiftId(workshift.PlannedId));

                    PerformedClientActivityCollection performedClientActivities = await modelManager.GetPerformedClientActivitiesByWorkshiftId(workshift.ObjectId);
                    ClientActivities.AddRange(performedClientActivities);

                    PerformedResourceActivityCollection performedResourceActivities = await modelManager.GetPerformedResourceActivitiesByWorkshiftId(workshift.ObjectId);
                    ResourceActivities.AddRange(performedResourceActivities);
                } 
                else
                {
                    // The stale workshift is not made active, so later model events for its
                    // activities fail the workshift check in UpdateCollections.
                    Logger.Info(DEBUG_TAG, $"Workshift {workshift.ObjectId} is out of date, not loading. Waiting for timer to cleanup!");
                }
            }
        }

        /// <summary>
        /// Used when we get an update of a PlannedWorkshift in Pending state. This will clear notification of old and 
        /// recreate new one for 5 minutes. If a update not is approved or rejected in this time, it will be auto approved.
        /// </summary>
        public void ReschedulePlannedWorkshiftUpdate()
        {
            Logger.Info(DEBUG_TAG , "Rescheduling LocalNotification for Pending PlannedWorkshift changes.");
            // The old notification is removed first, so only one pending-change notification
            // exists at a time.
            notificationManager.RemoveNotification(PlannedWorkshiftPendingChangeNotificationId);
            PlannedWorkshiftPendingChangeNotificationId = string.Empty;
            // Schedules a new notification five minutes from local now, keeping its id. When it
            // fires, the alarm handler re-raises PendingPlannedWorkshiftAvailable if changes are
            // still queued.
            PlannedWorkshiftPendingChangeNotificationId = notificationManager.DisplayLocalNotification(SharedResource.TextWaitingPlannedWorkshiftChangePendingTitle, SharedResource.TextWaitingPlannedWorkshiftChangePendingMessage, NotificationContentType.IN_APP_URI, TimeManager.GetTimeLocal().AddMinutes(5), null, null);
        }

        /// <summary>
        /// Removes all pending PlannedWorkshift updates and their notifications awaiting aproval.
        /// </summary>
        internal void ClearPendingPlannedWorkshiftChanges()
        {
            // The queue is emptied before the notification is removed, and the id is then reset to
            // empty. Together these let the next server change show a fresh notification.
            PendingPlannedWorkshiftChanges.Clear();
            if (!string.IsNullOrWhiteSpace(PlannedWorkshiftPendingChangeNotificationId))
            {
                notificationManager.RemoveNotification(PlannedWorkshiftPendingChangeNotificationId);
            }
            PlannedWorkshiftPendingChangeNotificationId = string.Empty;
        }

        #region EventHandlers
        /// <summary>
        /// Events for any workshift other than the active one are ignored.
        /// </summary>
        async Task OnWorkshiftChanged(Type modelType, EventManager.EventType eventType, string workshiftId)
        {
            Logger.Debug(DEBUG_TAG, $"Workshift Id: {workshiftId} has changed, reloading from database");
            if (ActiveWorkshift == null || ActiveWorkshift.ObjectId != workshiftId)
                return;

            // The workshift is reloaded from the database rather than trusting the event, since
            // the event carries only the id.
            var performedWorkshift = await modelManager.GetWorkshiftById(workshiftId);

            if (performedWorkshift == null)
            {
                Logger.Debug(DEBUG_TAG, $"Workshift Id: {workshiftId} was not found, probobly removed. Setting active workshift to null");
                // Only the workshift reference is cleared. The activity lists keep their contents
                // until ResetWorkspace runs.
                ActiveWorkshift = null;
                return;
            }

            // A reload in any other state, such as one that is no longer ongoing, leaves
            // ActiveWorkshift holding the earlier object and raises no WorkshiftChanged event.
            if (performedWorkshift.State == WorkshiftState.Ongoing || performedWorkshift.State == WorkshiftState.OngoingReported)
            {
                ActiveWorkshift = performedWorkshift;
                WorkshiftChanged?.Invoke(this, workshiftId);
            }
        }

        private async Task ResourceActivityChanged(Type modelType, EventManager.EventType eventType, string resourceActivityId)
        {
            Logger.Debug(DEBUG_TAG, $"ResourceActivity Id: {resourceActivityId} has changed, reloading from database");
            // A null result means the record is gone, and nothing is changed or raised.
            var resourceActivity = await modelManager.GetPerformedResourceActivityById(resourceActivityId);
            if (resourceActivity == null)
            {
                Logger.Debug(DEBUG_TAG, $"ResourceActivity Id: {resourceActivityId} was not found, probably already deleted");
                return;
            }

            // The change event fires only when UpdateCollections accepted the activity as part of
            // the active workshift.
            var collectionUpdated = await UpdateCollections<ConcurrentObservableList<PerformedResourceActivity>, PerformedResourceActivity>(ResourceActivities, resourceActivity, resourceActivityId);
            if(collectionUpdated)
            {
                PerformedResourceActivityChanged?.Invoke(this, resourceActivity);
            }
        }

        private Task ResourceActivityRemoved(Type modelType, EventManager.EventType eventType, string resourceActivityId)
        {
            Logger.Debug(DEBUG_TAG, $"ResourceActivityId Id: {resourceActivityId} has been removed, reloading from database");
            // Removal does not check which workshift the id belongs to. It reports true only when
            // the id was present in the list, and only then is the event raised.
            var collectionUpdated = RemoveFromCollection<ConcurrentObservableList<PerformedResourceActivity>, PerformedResourceActivity>(ResourceActivities, resourceActivityId);
            if (collectionUpdated)
            {
                PerformedResourceActivityRemoved?.Invoke(this, resourceActivityId);
            }
            return Task.CompletedTask;
        }

        private async Task ClientActivityChanged(Type modelType, EventManager.EventType eventType, string clientActivityId)
        {
            Logger.Debug(DEBUG_TAG, $"ClientActivity Id: {clientActivityId} has changed, reloading from database");
            var clientActivity = await modelManager.GetPerformedClientActivityById(clientActivityId);
            if (clientActivity == null)
                return;

            // Logs both the current and previous state of each reloaded client activity.
            Logger.Info("TESTING", $"New ClientActivity state, Current: {clientActivity.CurrentState} Previous: {clientActivity.PreviousState}");

            // Records whether an ongoing activity existed before the swap. For example, if no
            // activity was ongoing and the reloaded one is now Ongoing, the check after the swap
            // finds it and ActiveClientActivityStarted fires; if another was already ongoing, it
            // does not fire.
            var activeClientActivityExistsBeforeUpdate = ActiveClientActivity != null;
            var collectionUpdated = await UpdateCollections<ConcurrentObservableList<PerformedClientActivity>, PerformedClientActivity>(ClientActivities, clientActivity, clientActivityId);
            if (!activeClientActivityExistsBeforeUpdate && ActiveClientActivity != null)
            {
                // This event is raised before PerformedClientActivityChanged, and with the
                // activity ActiveClientActivity finds, which may differ from the one just
                // reloaded.
                ActiveClientActivityStarted?.Invoke(this, ActiveClientActivity);
            }
            if (collectionUpdated)
            {
                PerformedClientActivityChanged?.Invoke(this, clientActivity);
            }
        }

        private Task ClientActivityRemoved(Type modelType, EventManager.EventType eventType, string clientActivityId)
        {
            Logger.Debug(DEBUG_TAG, $"ClientActivity Id: {clientActivityId} has been removed, reloading from database");
            var collectionUpdated = RemoveFromCollection<ConcurrentObservableList<PerformedClientActivity>, PerformedClientActivity>(ClientActivities, clientActivityId);
            if (collectionUpdated)
            {
                PerformedClientActivityRemoved?.Invoke(this, clientActivityId);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called when a PlannedClientActivity is updated in the local database.
        /// </summary>
        /// <param name="modelType">The SQLModel represantation (Class).</param>
        /// <param name="eventType">The type of change that was done.</param>
        /// <param name="plannedClientActivityId">Id of the PlannedClientActivity that was updated.</param>
        /// <returns></returns>
        private async Task OnPlannedClientActivityChanged(Type modelType, EventManager.EventType eventType, string plannedClientActivityId)
        {
            Logger.Debug(DEBUG_TAG, $"PlannedClientActivity Id: {plannedClientActivityId} has changed, reloading from database");
            var plannedClientActivity = await modelManager.GetPlannedClientActivityById(plannedClientActivityId);
            if (plannedClientActivity == null)
            {
                Logger.Debug(DEBUG_TAG, $"PlannedClientActivity Id: {plannedClientActivityId} was not found, probably already deleted");
                return;
            }

            // Planned activities pass the workshift check in UpdateCollections through the active
            // workshift's PlannedId rather than its ObjectId.
            var collectionUpdated = await UpdateCollections<ConcurrentObservableList<PlannedClientActivity>, PlannedClientActivity>(PlannedClientActivities, plannedClientActivity, plannedClientActivityId);
            if (collectionUpdated)
            {
                PlannedClientActivityChanged?.Invoke(this, plannedClientActivity);
            }
        }

        private Task OnPlannedClientActivityRemoved(Type modelType, EventManager.EventType eventType, string plannedClientActivityId)
        {
            Logger.Debug(DEBUG_TAG, $"PlannedClientActivity Id: {plannedClientActivityId} has been removed, removing from cached list");
            
            // Returns false when the id is not held in the list, so removals for other workshifts
            // raise no event.
            var collectionUpdated = RemoveFromCollection<ConcurrentObservableList<PlannedClientActivity>, PlannedClientActivity>(PlannedClientActivities, plannedClientActivityId);

            if(collectionUpdated)
            {
                PlannedClientActivityRemoved?.Invoke(this, plannedClientActivityId);
            }

            return Task.CompletedTask;
        }

        private async Task OnPlannedResourceActivityChanged(Type modelType, EventManager.EventType eventType, string plannedResourceActivityId)
        {
            Logger.Debug(DEBUG_TAG, $"PlannedResourceActivity Id: {plannedResourceActivityId} has changed, reloading from database");
            var plannedResourceActivity = await modelManager.GetPlannedResourceActivityById(plannedResourceActivityId);
            if (plannedResourceActivity == null)
            {
                Logger.Debug(DEBUG_TAG, $"PlannedResourceActivity Id: {plannedResourceActivityId} was not found, probably already deleted");
                return;
            }

            // Same reload-then-swap pattern as planned client activities, using the resource list
            // and its own change event.
            var collectionUpdated = await UpdateCollections<ConcurrentObservableList<PlannedResourceActivity>, PlannedResourceActivity>(PlannedResourceActivities, plannedResourceActivity, plannedResourceActivityId);
            if (collectionUpdated)
            {
                PlannedResourceActivityChanged?.Invoke(this, plannedResourceActivity);
            }
        }

        private Task OnPlannedResourceActivityRemoved(Type modelType, EventManager.EventType eventType, string plannedResourceActivityId)
        {
            Logger.Debug(DEBUG_TAG, $"PlannedResourceActivity Id: {plannedResourceActivityId} has been removed, removing from cached list");
            // Planned resource removals follow the same rule: an event fires only if the id was
            // held.
            var collectionUpdated = RemoveFromCollection<ConcurrentObservableList<PlannedResourceActivity>, PlannedResourceActivity>(PlannedResourceActivities, plannedResourceActivityId);

            if(collectionUpdated)
            {
                PlannedResourceActivityRemoved?.Invoke(this, plannedResourceActivityId);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Provided services belong to client activities, so without an active workshift there is
        /// nothing to refresh.
        /// </summary>
        private async Task ProvidedServiceChanged(Type modelType, EventManager.EventType eventType, string providedServiceId)
        {
            if (ActiveWorkshift == null)
                return;

            Logger.Debug(DEBUG_TAG, $"ProvidedServiceId: {providedServiceId} has changed, reloading from database");

            var changedProvidedService = await modelManager.GetProvidedServicesById(providedServiceId);
            // The reloaded service's ClientActivityId picks the owning activity from the in-memory
            // list; activities not held in memory are skipped.
            var clientActivity = ClientActivities.Find(activity => (activity.ObjectId == changedProvidedService?.ClientActivityId));

            if(clientActivity != null)
            {
                // Refreshes only that activity's provided services (flag true) and raises no
                // change event of its own.
                await clientActivity.GetProvidedServices(modelManager, true);
            }
        }

        private async Task ProvidedServiceRemoved(Type modelType, EventManager.EventType eventType, string providedServiceId)
        {
            if (ActiveWorkshift == null)
                return;

            Logger.Debug(DEBUG_TAG, $"ProvidedService with Id: {providedServiceId} has been removed, reloading from database");


            // A removed service can no longer be read to find its owner, so each held activity's
            // list is searched for the id instead.
            foreach(PerformedClientActivity clientActivity in ClientActivities.ToList())
            {
                // The lookup passes false and the refresh passes true, the same pair the Changed
                // handlers use. Only activities whose list contained the id are refreshed.
                var providedServices = await clientActivity.GetProvidedServices(modelManager, false);

                if(providedServices.Exists(providedService => providedService.ObjectId == providedServiceId))
                {
                    await clientActivity.GetProvidedServices(modelManager, true);
                }
            }
        }

        private async Task ActivityNotesChanged(Type modelType, EventManager.EventType eventType, string activityNoteId)
        {
            Logger.Debug(DEBUG_TAG, $"ClientActivityNoteId: {activityNoteId} has changed, reloading from database");
            if (ActiveWorkshift == null)
                return;

            var activityNote = await modelManager.GetActivityNoteById(activityNoteId);
            // Like the provided-service handler, the note's ActivityId selects the owning activity
            // from the in-memory list.
            var clientActivity = ClientActivities.Find(activity => (activity.ObjectId == activityNote?.ActivityId));

            if (clientActivity != null)
            {
                await clientActivity.GetNotes(modelManager, true);
            }
            else return;

            // Unlike the other child-record handlers, a note change also raises
            // PerformedClientActivityChanged for the owning activity.
            PerformedClientActivityChanged?.Invoke(this, clientActivity);
        }

        private async Task ActivityNotesRemoved(Type modelType, EventManager.EventType eventType, string activityNoteId)
        {
            if (ActiveWorkshift == null)
                return;

            Logger.Debug(DEBUG_TAG, $"ActivityNotes with Id: {activityNoteId} been removed, reloading from database");

            // Note removal searches every held activity, like provided services, and raises no
            // event.
            foreach (PerformedClientActivity clientActivity in ClientActivities.ToList())
            {
                var notes = await clientActivity.GetNotes(modelManager, false);

                if (notes.Exists(note => note.ObjectId == activityNoteId))
                {
                    await clientActivity.GetNotes(modelManager, true);
                }
            }
        }

        private async Task SpecifiedTimeChanged(Type modelType, EventManager.EventType eventType, string specifiedTimeId)
        {
            if (ActiveWorkshift == null)
                return;

            Logger.Debug(DEBUG_TAG, $"SpecifiedTime with Id: {specifiedTimeId} has changed, reloading from database");

            // Specified times are reloaded by id, and a missing record is logged and ignored.
            var changedSpecifiedTime = await modelManager.GetPerformedSpecifiedTimeById(specifiedTimeId);

            if(changedSpecifiedTime == null)
            {
                Logger.Debug(DEBUG_TAG, $"Unable to find SpecifiedTime with Id: {specifiedTimeId} ");
                return;
            }

            // Owners are matched on PerformedClientActivityId, so only performed client activities
            // held in memory are refreshed.
            var clientActivity = ClientActivities.Find(activity => (activity.ObjectId == changedSpecifiedTime.PerformedClientActivityId));

            if(clientActivity != null)
            {
                await clientActivity.GetSpecifiedTimes(modelManager, true);
            }
        }

        private async Task SpecifiedTimeRemoved(Type modelType, EventManager.EventType eventType, string specifiedTimeId)
        {
            if (ActiveWorkshift == null)
                return;

            Logger.Debug(DEBUG_TAG, $"SpecifiedTime with Id: {specifiedTimeId} been removed, reloading from database");

            foreach (PerformedClientActivity clientActivity in ClientActivities.ToList())
            {
                // Lists are searched for the removed id, and each activity that held it is
                // refreshed with the true flag.
                var specifiedTimes = await clientActivity.GetSpecifiedTimes(modelManager, false);

                if (specifiedTimes.Exists(specifiedTime => specifiedTime.ObjectId == specifiedTimeId))
                {
                    await clientActivity.GetSpecifiedTimes(modelManager, true);
                }
            }
        }

        /// <summary>
        /// Used to update cached collections of activies in memore as updates comes in. First checks if the updated activity belongs
        /// to the ongoing or updated workshift or its planned workshift, if so we check for its existance within the collection and
        /// then replace them; Otherwise we return false and ignore the update.
        /// </summary>
        /// <typeparam name="C">Type of collection.</typeparam>
        /// <typeparam name="A">Type of activity in collection.</typeparam>
        /// <param name="collection">The collection to be updated.</param>
        /// <param name="activity">The newly updated activity.</param>
        /// <param name="id">The id of the activity.</param>
        /// <returns>True if we get the update, false if the activity is not in our workshift.</returns>
        private async Task<bool> UpdateCollections<C,A>(C collection, A activity, string id) where C : ConcurrentObservableList<A> where A : IdentifiableObject, new()
        {
            // When A is not an Activity, temp is null and its WorkshiftId reads as null.
            var temp = activity as Activity;
            // Example: an active workshift with ObjectId "W1" and PlannedId "P1" accepts a
            // performed activity with WorkshiftId "W1" and a planned activity with "P1", but
            // rejects one with "W2".
            if (temp?.WorkshiftId != ActiveWorkshift?.ObjectId && temp?.WorkshiftId != ActiveWorkshift?.PlannedId)
            {
                Logger.Debug(DEBUG_TAG, "No active workshift or activity does not belong to active workshift, aborting update of collections!");
                return false;
            }

            // Entered only after the workshift check, so rejected updates never wait on the
            // semaphore.
            await UpdateCollectionMutex.WaitAsync();
            // The held copy is removed and the reloaded object added, so the list ends up holding
            // a new instance. Code keeping the old reference still sees the old values.
            this.RemoveFromCollection<C, A>(collection, id);
            
            // A null activity leaves the id removed with nothing added; all callers shown return
            // before this point on null.
            if(activity != null)
            {
                collection.Add(activity);
            }

            // Released after the swap so the next waiting handler can proceed.
            UpdateCollectionMutex.Release();
            return true;
        }

        /// <summary>
        /// Removes the first entry whose ObjectId equals id, and returns whether one was found.
        /// Callers use that result to decide whether to raise their events.
        /// </summary>
        private bool RemoveFromCollection<C,A>(C collection, string id) where C : ConcurrentObservableList<A> where A : IdentifiableObject, new()
        {
            if (collection.Exists(act => act.ObjectId == id))
            {
                // Exists already confirmed a match, so FindIndex cannot return -1 here.
                int index = collection.FindIndex(act => act.ObjectId == id);
                collection.RemoveAt(index);
                return true;
            }
            else
                return false;
        }
        #endregion
    }
}
