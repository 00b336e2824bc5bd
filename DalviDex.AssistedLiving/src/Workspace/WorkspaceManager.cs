/*
 * Relays client message changes from the model manager's event manager to subscribers of this
 * class's two events. The constructor registers handlers for added, changed and removed
 * ClientMessage events. Added and changed events reload the message by id from the model manager
 * and raise ClientMessageUpdated only when a ClientMessage comes back. Removals raise
 * ClientMessageRemoved with just the id, without any lookup. AssistedLivingManager builds one
 * instance in its constructor and calls ResetWorkspace from its Reset method.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Model.Cache;
using SharedCore.Model.EventManager;
using SharedCore.Notifications;
using SharedCore.Server;
using SharedCore.Settings;

namespace DalviDex.AssistedLiving.Workspace
{
    /// <summary>
    /// WorkspaceManager holds information about the current session and passes on changes to client messages.
    /// </summary>
    public class WorkspaceManager
    {
        private const string DEBUG_TAG = "WorkspaceManager";

        #region Events

        /// <summary>
        ///  Occurs when a client message has been updated.
        /// </summary>
        public event EventHandler<ClientMessage> ClientMessageUpdated;
        /// <summary>
        ///  Occurs when a client message has been removed.
        /// </summary>
        public event EventHandler<string> ClientMessageRemoved;
        #endregion Events

        #region Variables

        //Helpers for setting up the work queue
        protected SemaphoreSlim UpdateCollectionMutex = new SemaphoreSlim(1);

        private readonly ModelManager modelManager;
        private readonly AssistedLivingSyncManager cacheManager;
        private readonly IConnectionStatusManager connectionStatus;
        private readonly INotificationManager notificationManager;
        private readonly ISettingsManager settingsManager;
        private readonly IAssistedLivingAuthorization resourceAuthorization;

        #endregion Variables

        /// <summary>
        /// Helper for aquiring mutex lock to the work queue
        /// </summary>
        protected object pendingWorkshiftLock = new object();

        #region MessageCenter

        #region Changed events
        /// <summary>
        /// Static field initializers run in the order they are written, so this base must stay
        /// above the keys built from it. If it were moved below them, those keys would be built
        /// while it is still null and would lose the base part.
        /// </summary>
        private static readonly string MESSAGECENTER_BASE = "RenritoSharedCore.Workspace";
        private static readonly string MESSAGECENTER_CHANGED = MESSAGECENTER_BASE + ".Changed";
        private static readonly string MESSAGECENTER_REMOVED = MESSAGECENTER_BASE + ".Removed";


        /// <summary>
        /// Public key built from the private base and changed keys, so it becomes
        /// "RenritoSharedCore.Workspace.Changed.LockBatteryStatus".
        /// </summary>
        public static readonly string MESSAGECENTER_CHANGED_LOCK_BATTERY_STATYS = MESSAGECENTER_CHANGED + ".LockBatteryStatus";


        #endregion Changed events
        #endregion MessageCenter

        /// <summary>
        /// Internal, so only code in this library, such as AssistedLivingManager's constructor, can
        /// create it, passing in the managers it has already built.
        /// </summary>
        internal WorkspaceManager(IAssistedLivingAuthorization authorization, AssistedLivingSyncManager cache, ModelManager model, IConnectionStatusManager connectionStatusManager,
            INotificationManager notifications, ISettingsManager settings)
        {
            cacheManager = cache;
            resourceAuthorization = authorization;
            modelManager = model;
            connectionStatus = connectionStatusManager;
            notificationManager = notifications;
            settingsManager = settings;


            // Added and Changed share one handler, so a newly added message and an edited message
            // both reach subscribers as ClientMessageUpdated.
            modelManager.EventManager.ListenFor<ClientMessage>(this, EventType.Added, String.Empty, OnClientMessageChanged);
            modelManager.EventManager.ListenFor<ClientMessage>(this, EventType.Changed, String.Empty, OnClientMessageChanged);
            // Removals get their own handler because the subscriber receives only the object id,
            // not a ClientMessage.
            modelManager.EventManager.ListenFor<ClientMessage>(this, EventType.Removed, String.Empty, OnClientMessageRemoved);

        }

        #region WorkspaceManager Methods

        public Task Initialize()
        {
            return Task.CompletedTask;
        }

        internal void ResetWorkspace()
        {
        }

        private Task OnClientMessageRemoved(Type modelType, EventType eventType, string objectId)
        {
            // With no subscribers, the null-conditional call does nothing and the removal is
            // simply dropped.
            ClientMessageRemoved?.Invoke(this, objectId);
            return Task.CompletedTask;
        }

        private async Task OnClientMessageChanged(Type modelType, EventType eventType, string objectId)
        {
            // The type pattern also rejects null, so a lookup that finds nothing for this id
            // raises no event.
            if (await modelManager.GetClientMessagesById(objectId) is ClientMessage clientMessage)
            {
                ClientMessageUpdated?.Invoke(this, clientMessage);
            }
        }
        #endregion Assistant Methods
    }
}
