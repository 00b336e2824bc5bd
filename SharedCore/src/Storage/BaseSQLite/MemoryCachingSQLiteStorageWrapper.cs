/*
 * Wraps another IBaseSQLiteStorage so that reads return one shared in-memory model instance per
 * table type and DatabaseId, while most other calls pass straight through. Each object read goes
 * through AddGetFromMemoryCacheAsync: if a live instance with that id is already cached, it is
 * refreshed from the newly read object and returned in its place. Inserts and updates refresh a
 * live cached instance, and removals drop its entry. Instances are held only by weak references,
 * so the garbage collector can reclaim them, and dead entries for a table type are swept after
 * each find, remove and insert-or-update call. Events from the wrapped storage are re-raised with
 * this wrapper as sender until Dispose unsubscribes.
 */
using SharedCore.Helpers;
using SharedCore.Model;
using SharedCore.Model.Mapper;
using SharedCore.Exceptions;
using SharedCore.Analytics;
using SharedCore.Storage.BaseSQLite.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

#pragma warning disable IDE1006 // Naming Styles
namespace SharedCore.Storage.BaseSQLite
{
    public class MemoryCachingSQLiteStorageWrapper : IBaseSQLiteStorage, IDisposable
    {
        private readonly IBaseSQLiteStorage baseSQLiteStorage;
        /// <summary>
        /// Keyed first by the SQLite table type T, not the model type D, then by DatabaseId; weak
        /// values mean the cache alone never keeps a model object alive.
        /// </summary>
        private readonly ConcurrentDictionary<Type, ConcurrentDictionary<int, WeakReference<BaseObject>>> memoryCache;

        public MemoryCachingSQLiteStorageWrapper(IBaseSQLiteStorage sqliteStorage)
        {
            memoryCache = new ConcurrentDictionary<Type, ConcurrentDictionary<int, WeakReference<BaseObject>>>();

            baseSQLiteStorage = sqliteStorage;
            // These subscriptions make the wrapped storage hold delegates to this wrapper, keeping
            // it reachable from that storage until Dispose removes them.
            baseSQLiteStorage.Inserted += OnInserted;
            baseSQLiteStorage.Updated += OnUpdated;
            baseSQLiteStorage.Removed += OnRemoved;
            baseSQLiteStorage.Cleared += OnCleared;

        }

        ~MemoryCachingSQLiteStorageWrapper()
        {   
            // Dispose(bool) ignores its flag, so the finalizer and Dispose do the same
            // unsubscribing.
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            baseSQLiteStorage.Inserted -= OnInserted;
            baseSQLiteStorage.Updated -= OnUpdated;
            baseSQLiteStorage.Removed -= OnRemoved;
            baseSQLiteStorage.Cleared -= OnCleared;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each forwarding handler swaps the sender for this wrapper and passes the original event
        /// args through unchanged.
        /// </summary>
        private void OnCleared(object sender, IBaseSQLiteStorageEventArgs eventArgs)
        {
            Cleared?.Invoke(this, eventArgs);
        }
        private void OnRemoved(object sender, IBaseSQLiteStorageEventArgs eventArgs)
        {
            Removed?.Invoke(this, eventArgs);
        }
        private void OnUpdated(object sender, IBaseSQLiteStorageEventArgs eventArgs)
        {
            Updated?.Invoke(this, eventArgs);
        }
        private void OnInserted(object sender, IBaseSQLiteStorageEventArgs eventArgs)
        {
            Inserted?.Invoke(this, eventArgs);
        }

        public event EventHandler<IBaseSQLiteStorageEventArgs> Inserted;
        public event EventHandler<IBaseSQLiteStorageEventArgs> Updated;
        public event EventHandler<IBaseSQLiteStorageEventArgs> Removed;
        public event EventHandler<IBaseSQLiteStorageEventArgs> Cleared;

        public bool IsEncrypted { get => baseSQLiteStorage.IsEncrypted; }
        public bool IsInitialized { get => baseSQLiteStorage.IsInitialized; }

        public Task<bool> AddEncryption(string key)
        {
            return baseSQLiteStorage.AddEncryption(key);
        }
        public Task<bool> RemoveEncryption()
        {
            return baseSQLiteStorage.RemoveEncryption();
        }

        public Task SetEncryptionKey(string key)
        {
            return baseSQLiteStorage.SetEncryptionKey(key);
        }

        public bool IsInTransaction()
        {
            return baseSQLiteStorage.IsInTransaction();
        }

        public Task BeginTransaction()
        {
            return baseSQLiteStorage.BeginTransaction();
        }

        public Task CommitTransaction()
        {
            return baseSQLiteStorage.CommitTransaction();
        }

        public Task RollbackTransaction()
        {
            return baseSQLiteStorage.RollbackTransaction();
        }

        public Task<bool> DestroyDatabase()
        {
            return baseSQLiteStorage.DestroyDatabase();
        }

        public long GetDatabaseSize()
        {
            return baseSQLiteStorage.GetDatabaseSize();
        }

        public Task<IEnumerable<T>> BulkInsertObjects<T, D>(IEnumerable<D> os) where T : SQLiteBaseObject, new() where D : BaseObject
        {
            return baseSQLiteStorage.BulkInsertObjects<T, D>(os);
        }

        public Task ClearTable<T, D>() where T : class, new()
        {
            // Only the cache for T is emptied, and this happens before the underlying clear runs,
            // so the entries are gone even if that call fails.
            if (memoryCache.ContainsKey(typeof(T)))
            {
                memoryCache[typeof(T)].Clear();
            }

            return baseSQLiteStorage.ClearTable<T, D>();
        }

        public async Task<D> FindAndExtractObject<T, D>(string objectId) where T : SQLiteIdentifiableObject, new() where D : IdentifiableObject, new()
        {
            // A null result fails the pattern match, so a miss falls through to the sweep and
            // returns default.
            if (await baseSQLiteStorage.FindAndExtractObject<T, D>(objectId) is D modelObject)
            {
                return await AddGetFromMemoryCacheAsync<T, D>(modelObject);
            }
            CleanupDeadWeakReferences<T>();
            return default;
        }

        public async Task<D> FindAndExtractObject<T, D>(Expression<Func<T, bool>> predicate) where T : SQLiteBaseObject, new() where D : BaseObject, new()
        {
            if (await baseSQLiteStorage.FindAndExtractObject<T, D>(predicate) is D modelObject)
            {
                return await AddGetFromMemoryCacheAsync<T, D>(modelObject);
            }
            CleanupDeadWeakReferences<T>();
            return default;
        }

        /// <summary>
        /// The underlying list is rebuilt as a new C whose elements may be shared cached instances,
        /// resolved one at a time in order.
        /// </summary>
        public async Task<C> FindAndExtractObjects<T, D, C>(Expression<Func<T, bool>> predicate = null) where T : SQLiteBaseObject, new() where D : BaseObject, new() where C : List<D>, new()
        {
            var modelObjects = await baseSQLiteStorage.FindAndExtractObjects<T, D, C>(predicate);
            var inMemoryObjects = new C();
            foreach(var modelObject in modelObjects)
            {
                inMemoryObjects.Add(await AddGetFromMemoryCacheAsync<T, D>(modelObject));
            }
            CleanupDeadWeakReferences<T>();
            return inMemoryObjects;
        }

        public async Task<T> FindAndRemoveObject<T, D>(string objectId) where T : SQLiteIdentifiableObject, new()
        {
            var sqliteObject = await baseSQLiteStorage.FindAndRemoveObject<T, D>(objectId);
            if (sqliteObject != null)
            {
                // Dropping the entry does not affect callers still holding the instance; it simply
                // stops receiving refreshes.
                RemoveFromMemoryCache<T>(sqliteObject.DatabaseId);
            }
            CleanupDeadWeakReferences<T>();
            return sqliteObject;
        }

        public async Task<T> FindAndRemoveObject<T, D>(Expression<Func<T, bool>> predicate) where T : SQLiteBaseObject, new()
        {
            var sqliteObject = await baseSQLiteStorage.FindAndRemoveObject<T, D>(predicate);
            if (sqliteObject != null)
            {
                RemoveFromMemoryCache<T>(sqliteObject.DatabaseId);
            }
            CleanupDeadWeakReferences<T>();
            return sqliteObject;
        }

        public async Task<List<T>> FindAndRemoveObjects<T, D>(Expression<Func<T, bool>> predicate = null) where T : SQLiteBaseObject, new()
        {
            var removedObjects = await baseSQLiteStorage.FindAndRemoveObjects<T, D>(predicate);
            foreach (var removedObject in removedObjects)
            {
                RemoveFromMemoryCache<T>(removedObject.DatabaseId);
            }
            CleanupDeadWeakReferences<T>();
            return removedObjects;
        }

        public Task<bool> Initialize(IAnalytics analytics, string databaseFile = "", bool enforceEncryption = false)
        {
            return baseSQLiteStorage.Initialize(analytics, databaseFile, enforceEncryption);
        }

        public async Task<T> InsertOrUpdateObject<T, D>(D modelObject) where T : SQLiteIdentifiableObject, new() where D : IdentifiableObject
        {
            var sqliteObject = await baseSQLiteStorage.InsertOrUpdateObject<T, D>(modelObject);
            // The id comes from the row returned by storage, which carries the stored key. Only an
            // instance already live in the cache is refreshed; a newly inserted object is not
            // added here.
            UpdateExistingObjectMemoryCache<T, D>(sqliteObject.DatabaseId, modelObject); // As we might have 2 tasks waiting for update/insert to complete
            CleanupDeadWeakReferences<T>();
            return sqliteObject;
        }

        public async Task<T> InsertOrUpdateObject<T, D>(D modelObject, Expression<Func<T, bool>> predicate) where T : SQLiteBaseObject, new() where D : BaseObject
        {
            var sqliteObject = await baseSQLiteStorage.InsertOrUpdateObject<T, D>(modelObject, predicate);
            UpdateExistingObjectMemoryCache<T, D>(sqliteObject.DatabaseId, modelObject); // As we might have 2 tasks waiting for update/insert to complete
            CleanupDeadWeakReferences<T>();
            return sqliteObject;
        }

        /// <summary>
        /// Returns the instance callers should share. Example: the cache holds a live A for id 5
        /// and a read yields B with id 5, so A is returned and the caller refreshes it from B. If
        /// the weak reference for 5 is dead, it is retargeted to B. If there is no entry, B is
        /// added. In the last two cases B itself is returned.
        /// </summary>
        private D AddGetFromMemoryCache<T, D>(D modelObject) where D : BaseObject
        {
            // Objects that report they cannot be refreshed bypass the cache entirely, since a
            // cached copy could never be brought up to date.
            if (!modelObject.IsRefreshable())
            {
                return modelObject;
            }
            if (memoryCache.ContainsKey(typeof(T)))
            {
                if (memoryCache[typeof(T)].TryGetValue(modelObject.DatabaseId, out var weakModelObject))
                {
                    if (weakModelObject.TryGetTarget(out var memoryObject))
                    {
                        if (memoryObject is D cast) {
                            return cast;
                        }
                        // Two model types mapped from the same table T share keys, so a live
                        // instance of another model type under the same id ends up here.
                        throw new SharedCoreException(SharedCoreErrorCode.Unknown, $"MemoryObject type missmatch. Expected: {typeof(D)}, Acctual: {memoryObject.GetType()}");
                    }
                    weakModelObject.SetTarget(modelObject); // Return original object since it must contain the freshest data
                    return modelObject;
                }
                memoryCache[typeof(T)].GetOrAdd(modelObject.DatabaseId, key => new WeakReference<BaseObject>(modelObject));
                return modelObject;
            }
            // TryAdd tolerates another thread creating the inner dictionary first; the indexer
            // then uses whichever one was stored.
            memoryCache.TryAdd(typeof(T), new ConcurrentDictionary<int, WeakReference<BaseObject>>());
            memoryCache[typeof(T)].GetOrAdd(modelObject.DatabaseId, key => new WeakReference<BaseObject>(modelObject));
            return modelObject;
        }

        private async Task<D> AddGetFromMemoryCacheAsync<T, D>(D modelObject) where D : BaseObject
        {
            var memoryObject = AddGetFromMemoryCache<T, D>(modelObject);
            // A different instance means a cached object was found; it is refreshed from the
            // just-read data before being returned, so the caller sees current values.
            if (!ReferenceEquals(memoryObject, modelObject))
            {
                await memoryObject.Refresh(modelObject);
            }
            return memoryObject;
        }

        private void RemoveFromMemoryCache<T>(int databaseId)
        {
            if (memoryCache.ContainsKey(typeof(T)))
            {
                memoryCache[typeof(T)].TryRemove(databaseId, out _);
            }
        }

        /// <summary>
        /// Mirrors the refreshability check in AddGetFromMemoryCache and never adds entries, only
        /// updates a live one.
        /// </summary>
        private void UpdateExistingObjectMemoryCache<T, D>(int databaseId, D modelObject) where D : BaseObject
        {
            if (!modelObject.IsRefreshable())
            {
                return;
            }
            if (memoryCache.ContainsKey(typeof(T)) && memoryCache[typeof(T)].TryGetValue(databaseId, out var weakModelObject) && weakModelObject.TryGetTarget(out var memoryObject))
            {
               // Refresh is not awaited, so the insert or update call can return before the cached
               // instance holds the new values.
               memoryObject.Refresh(modelObject).ForgetOrThrow("UpdateExistingObjectMemoryCache");
            }
        }

        /// <summary>
        /// Scans every entry for T on each call, so its cost grows with the number of cached ids of
        /// that type.
        /// </summary>
        private void CleanupDeadWeakReferences<T>()
        {

            if (memoryCache.TryGetValue(typeof(T), out var cache))
            {
                // Enumerating a ConcurrentDictionary while removing from it is permitted; the
                // enumeration may or may not reflect concurrent changes.
                foreach (var weakModelObject in cache)
                {
                    if (!weakModelObject.Value.TryGetTarget(out _))
                    {
                        memoryCache[typeof(T)].Remove(weakModelObject.Key, out _);
                    }
                }
            }
        }

        /// <summary>
        /// Raw query results are returned as is and never pass through the memory cache.
        /// </summary>
        public Task<List<D>> ExecuteRaw<T, D>(string sql, params object[] parameters) where T : IMappedModelObject, new() where D : class, new()
        {
            return baseSQLiteStorage.ExecuteRaw<T, D>(sql, parameters);
        }

        public Task<bool> ExtractDatabase()
        {
            return baseSQLiteStorage.ExtractDatabase();
        }
    }
}
