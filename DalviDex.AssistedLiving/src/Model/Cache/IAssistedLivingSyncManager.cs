using System.Collections.Generic;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Server.Objects;
using SharedCore;
using System;
using SharedCore.Helpers;
using SharedCore.ResourcePermissions.Model;

namespace DalviDex.AssistedLiving.Model.Cache
{
    /// <summary>
    /// This contract covers cache lifecycle events and the sync operations for settings, groups,
    /// resources and client messages.
    /// </summary>
    public interface IAssistedLivingSyncManager
    {
        /// <summary>
        /// Event that is raised whenever the cache status is updated
        /// </summary>
        event EventHandler<CoreStatusUpdateEventArgs> CacheStatusUpdate;

        /// <summary>
        /// Event that is triggered when an async caller has updated the settings cache.
        /// </summary>
        event AsyncEventHandlerHelper.MultiAsyncEventHandler<JSONSettings> OnSettingsSynced;

        /// <summary>
        /// Event that is triggered when an async caller has updated the groups cache.
        /// </summary>
        event AsyncEventHandlerHelper.MultiAsyncEventHandler<List<JSONGroup>> OnGroupsSynced;

        /// <summary>
        /// Event that is triggered when an async caller has started updating the cache.
        /// </summary>
        event AsyncEventHandlerHelper.MultiAsyncEventHandler<OrganizationCollection> OnCacheSynchronizing;

        /// <summary>
        /// Event that is triggered when an async caller has updated the cache successfully.
        /// </summary>
        event AsyncEventHandlerHelper.MultiAsyncEventHandler OnCacheSynchronizeCompleted;

        /// <summary>
        /// Event that is triggered when an async caller needs to clear cache data.
        /// </summary>
        event AsyncEventHandlerHelper.MultiAsyncEventHandler OnCacheClear;

        /// <summary>
        /// Raised when the full cache gets cleared. This will always happend on login but can also happen
        /// on unregister.
        /// </summary>
        event AsyncEventHandlerHelper.MultiAsyncEventHandler OnFullCacheClear;


        /// <summary>
        /// Indicates if a background cache synchronization is in progress or not.
        /// </summary>
        /// <value>True if one is in progress, false otherwise.</value>
        bool BackgroundSyncInProgress { get; }

        /// <summary>
        /// This is expected to run before any sync call.
        /// </summary>
        Task Initialize();

        /// <summary>
        /// This reports whether the cached data can be used without a fresh sync.
        /// </summary>
        bool IsCacheValid();

        /// <summary>
        /// Performs a background cache sync if there is enough time since it was last updated from the server.
        /// </summary>
        /// <returns>True if a cache sync was actually performed, false otherwise.</returns>
        Task<bool> DoBackgroundSync();
        /// <summary>
        /// Returns true when the sync succeeded.
        /// </summary>
        Task<bool> SynchronizeCache();

        /// <summary>
        /// This syncs client messages, which are gated by the EnableClientMessages permission.
        /// </summary>
        Task<bool> SynchronizeClientMessages();

        /// <summary>
        /// Updates the resources using the backend.
        /// </summary>
        Task<bool> SynchronizeResources();

        /// <summary>
        /// Clears all cache data but not logged in user and device authentication data.
        /// </summary>
        Task ClearCacheData();

        /// <summary>
        /// Clears all cache data including logged in user and device authentication data.
        /// </summary>
        Task ClearAllData();
    }
}
