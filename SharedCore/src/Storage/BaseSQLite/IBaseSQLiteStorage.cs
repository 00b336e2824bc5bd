/*
 * Maps model objects to SQLite rows and back: in most generic members T is the stored row type,
 * derived from SQLiteBaseObject, and D is the model type, derived from BaseObject. Members that
 * take an object id need T to be a SQLiteIdentifiableObject, while predicate members take an
 * expression over T, not over D. Insert, update, removal and clear events carry an object id and a
 * Type, and encryption, transactions and database file handling are separate calls.
 */
using SharedCore.Analytics;
using SharedCore.Model;
using SharedCore.Model.Mapper;
using SharedCore.Storage.BaseSQLite.Model;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SharedCore.Storage.BaseSQLite
{
    public interface IBaseSQLiteStorage
    {
        event EventHandler<IBaseSQLiteStorageEventArgs> Inserted;
        event EventHandler<IBaseSQLiteStorageEventArgs> Updated;
        event EventHandler<IBaseSQLiteStorageEventArgs> Removed;
        event EventHandler<IBaseSQLiteStorageEventArgs> Cleared;

        bool IsEncrypted { get; }
        bool IsInitialized { get; }

        /// <summary>
        /// Enables SQLCipher for the Database
        /// </summary>
        /// <param name="key">password for SQLCipher</param>
        /// <returns></returns>
        Task<bool> AddEncryption(string key);

        Task BeginTransaction();
        /// <summary>
        /// Takes model objects of type D and returns the stored T rows; T needs no id here.
        /// </summary>
        Task<IEnumerable<T>> BulkInsertObjects<T, D>(IEnumerable<D> os)
                            where T : SQLiteBaseObject, new()
                            where D : BaseObject;

        /// <summary>
        /// Only T is constrained, to a class with a parameterless constructor; D has no constraint.
        /// </summary>
        Task ClearTable<T, D>()
                            where T : class, new();

        Task CommitTransaction();

        /// <summary>
        /// Deleting the complete Database File
        /// </summary>
        /// <returns></returns>
        Task<bool> DestroyDatabase();

        Task<D> FindAndExtractObject<T, D>(string objectId)
                            where T : SQLiteIdentifiableObject, new()
                            where D : IdentifiableObject, new();

        Task<D> FindAndExtractObject<T, D>(Expression<Func<T, bool>> predicate)
                            where T : SQLiteBaseObject, new()
                            where D : BaseObject, new();

        /// <summary>
        /// C must be List&lt;D&gt; or a subclass with a parameterless constructor; the predicate
        /// defaults to null.
        /// </summary>
        Task<C> FindAndExtractObjects<T, D, C>(Expression<Func<T, bool>> predicate = null)
                            where T : SQLiteBaseObject, new()
                            where D : BaseObject, new()
                            where C : List<D>, new();

        /// <summary>
        /// Returns the removed row as storage type T, not as model D.
        /// </summary>
        Task<T> FindAndRemoveObject<T, D>(string objectId)
                            where T : SQLiteIdentifiableObject, new();

        Task<T> FindAndRemoveObject<T, D>(Expression<Func<T, bool>> predicate)
                            where T : SQLiteBaseObject, new();

        Task<List<T>> FindAndRemoveObjects<T, D>(Expression<Func<T, bool>> predicate = null)
                            where T : SQLiteBaseObject, new();

        long GetDatabaseSize();

        Task<bool> Initialize(IAnalytics analytics, string databaseFile = "", bool enforceEncryption = false);

        /// <summary>
        /// This overload needs id-carrying types on both sides; the predicate overload accepts any
        /// SQLiteBaseObject and BaseObject pair.
        /// </summary>
        Task<T> InsertOrUpdateObject<T, D>(D modelObject)
                            where T : SQLiteIdentifiableObject, new()
                            where D : IdentifiableObject;

        Task<T> InsertOrUpdateObject<T, D>(D modelObject, Expression<Func<T, bool>> predicate)
                            where T : SQLiteBaseObject, new()
                            where D : BaseObject;

        /// <summary>
        /// Disables SQLCipher for the Database
        /// </summary>
        /// <returns></returns>
        Task<bool> RemoveEncryption();

        Task RollbackTransaction();

        /// <summary>
        /// Synchronous, unlike begin, commit and rollback; no member takes a transaction handle, so
        /// transaction state is held by the implementation.
        /// </summary>
        bool IsInTransaction();

        /// <summary>
        /// Sets the Encryption Key
        /// </summary>
        /// <param name="key">password for SQLCipher</param>
        /// <returns></returns>
        Task SetEncryptionKey(string key);

        /// <summary>
        /// T is constrained to IMappedModelObject rather than a SQLite base type; parameters follow
        /// the sql string as a params array.
        /// </summary>
        Task<List<D>> ExecuteRaw<T, D>(string sql, params object[] parameters)
            where T : IMappedModelObject, new()
            where D : class, new();



        Task<bool> ExtractDatabase();
    }

    public interface IBaseSQLiteStorageEventArgs
    {
        string ObjectId { get; set; }
        Type Type { get; set; }
    }
}
