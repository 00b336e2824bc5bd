using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Polly;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Model.Mapper;
using SharedCore.Storage.BaseSQLite.Model;
using SharedCore.Storage.BaseSQLite.Model.Mapper;
using SQLite;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace SharedCore.Storage.BaseSQLite
{
    /// <summary>
    /// SQLite storage over one shared connection, either to a file in the app data directory or in
    /// memory. The encryption flag and key live in secure storage. Reads and writes retry on
    /// SQLiteException, create their table on first use and raise Inserted, Updated, Removed or
    /// Cleared with the model type.
    /// </summary>
    public class BaseSQLiteStorage : IBaseSQLiteStorage
    {
        public bool IsEncrypted { get; private set; }
        public bool IsInitialized { get; private set; }
        private string encryptionKey = string.Empty;

        public const string DATABASE_FILENAME = "contents.db3";
        private const string SecureStorageIsEncyptedKey = "StorageIsEncrypted";
        private const string SecureStorageEncryptionKey = "DatabaseEncyptionKey";

        private const string DEBUG_TAG = "BaseSQLiteStorage";

        private IAnalytics analyticsManager;

        private SQLite.SQLiteConnectionWithLock NonAsyncConnection { get; set; }
        private IFileSystem FileSystem { get; set; } = SharedEssentials.GetFileSystem;
        private ISecureStorage SecureStorage { get; set; } = SharedEssentials.GetSecureStorage;
        private string DatabaseFile { get; set; } = string.Empty;
        /// <summary>
        /// Static, so every instance shares one connection holder. Setting up or resetting the
        /// connection in one instance changes it for all others.
        /// </summary>
        private static Lazy<SQLite.SQLiteAsyncConnection> DatabaseConnectionHolder { get; set; }

        /// <summary>
        /// A key means the table for that type was created on the current connection. The
        /// semaphore, with one slot, serializes InsertOrUpdateObject per type. Cleared whenever a
        /// new connection is set up and after a rollback, so tables are created again on next use.
        /// </summary>
        internal ConcurrentDictionary<Type, SemaphoreSlim> DatabaseTables { get; set; } = new ConcurrentDictionary<Type, SemaphoreSlim>();

        private class BaseSQLiteStorageEventArgs : IBaseSQLiteStorageEventArgs
        {
            public BaseSQLiteStorageEventArgs(Type type, string objectId)
            {
                Type = type;
                ObjectId = objectId;
            }

            public Type Type { get; set; }
            public string ObjectId { get; set; }
        }
        public event EventHandler<IBaseSQLiteStorageEventArgs> Inserted;
        public event EventHandler<IBaseSQLiteStorageEventArgs> Updated;
        public event EventHandler<IBaseSQLiteStorageEventArgs> Removed;
        public event EventHandler<IBaseSQLiteStorageEventArgs> Cleared;


        protected readonly DefaultSQLiteObjectMapper Mapper;
        public BaseSQLiteStorage()
        {
            Mapper = new DefaultSQLiteObjectMapper();
        }


        public BaseSQLiteStorage(IAnalytics analytics)
        {
            Mapper = new DefaultSQLiteObjectMapper();
            analyticsManager = analytics;
        }

        /// <summary>
        /// Throws InitNotCompleted while no holder is set, which includes the time between
        /// ResetDatabaseConnection and the next setup.
        /// </summary>
        protected SQLite.SQLiteAsyncConnection DatabaseConnection()
        {
            if (DatabaseConnectionHolder == null)
            {
                throw new SharedCoreException(SharedCoreErrorCode.InitNotCompleted);
            }
            return DatabaseConnectionHolder.Value;
        }


        private void SetupDatabaseConnection(string databaseFile)
        {
            Logger.Info(DEBUG_TAG, "Preparing to set up new lazy connection, clearing tables first...");
            // The new connection may open a different or freshly created file, so cached table
            // entries no longer apply.
            DatabaseTables.Clear();
            Logger.Info(DEBUG_TAG, "Setting up new lazy connection...");
            DatabaseConnectionHolder = new Lazy<SQLite.SQLiteAsyncConnection>(() =>
            {
                // Checked when the connection is first used, not when the holder is set up.
                if (!IsInitialized)
                {
                    throw new SharedCoreException(SharedCoreErrorCode.InitNotCompleted);
                }
                Logger.Info(DEBUG_TAG, "Creating database connection...");                
                SQLite.SQLiteAsyncConnection conn;
                var sqliteFlags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache;
                // The in-memory choice reads the DatabaseFile property while the file branches
                // open the captured argument. Every caller passes DatabaseFile, so both name the
                // same path.
                if (String.IsNullOrWhiteSpace(DatabaseFile))
                {
                    Logger.Info(DEBUG_TAG, "...without datafile using in-memory database, unencrypted");
                    var connectionString = new SQLite.SQLiteConnectionString(":memory:", sqliteFlags, true, null, null, null, null,"yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff", true);
                    conn = new SQLite.SQLiteAsyncConnection(connectionString);
                }
                else
                {
                    if (IsEncrypted)
                    {
                        // An encrypted flag with no stored key leaves the file unreadable, so the
                        // file is deleted and a new key is generated and stored before opening.
                        // All data in that file is lost, and the new file is created encrypted
                        // with the new key.
                        if (String.IsNullOrWhiteSpace(encryptionKey))
                        {
                            Logger.Error(DEBUG_TAG, "Encrypted database is missing its encryption key", new InvalidOperationException("Encrypted database is missing its encryption key"));
                            // Blocking waits are used because the Lazy factory is synchronous.
                            DeleteDatabaseFile(databaseFile).Wait();
                            // The "N" format gives 32 hex digits with no dashes, which CreateKey
                            // leaves unchanged.
                            encryptionKey = Guid.NewGuid().ToString("N");
                            SecureStorage.SetAsync(SecureStorageEncryptionKey, encryptionKey).Wait();
                        }
                        Logger.Info(DEBUG_TAG, "...with encryption");                      
                        // The encrypted and unencrypted connection strings must keep the same
                        // flags and formatting arguments, since the same file is reopened through
                        // either branch after encryption is added or removed.
                        var connectionString = new SQLite.SQLiteConnectionString(databaseFile,sqliteFlags, true, encryptionKey, null, null, null, "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff", true);
                        conn = new SQLite.SQLiteAsyncConnection(connectionString);
                        Logger.Info(DEBUG_TAG, "Connection created...");
                    }
                    else if (!IsEncrypted)
                    {
                        Logger.Info(DEBUG_TAG, "...without encryption");
                        var connectionString = new SQLite.SQLiteConnectionString(databaseFile, sqliteFlags, true, null, null, null, null, "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff", true);
                        conn = new SQLite.SQLiteAsyncConnection(connectionString);
                        Logger.Info(DEBUG_TAG, "Connection created...");
                    }
                    else
                    {
                        throw new InvalidOperationException("Database is encrypted and no encryption key is set");
                    }
                }
                Logger.Info(DEBUG_TAG, "Database connection created and returned!");
                return conn;
            }, LazyThreadSafetyMode.PublicationOnly);
            Logger.Info(DEBUG_TAG, "New lazy connection set up!");
        }
        private async Task ResetDatabaseConnection()
        {
            Logger.Debug(DEBUG_TAG, "Close and re-setup database.");
            if (DatabaseConnectionHolder?.IsValueCreated ?? false)
            {
                Logger.Debug(DEBUG_TAG, "Close and re-setup database.");
                await DatabaseConnection().CloseAsync();
                // Drops pooled connections so the next connection reopens the file instead of
                // reusing one opened before the file was replaced or rekeyed.
                SQLiteAsyncConnection.ResetPool();                
                // From here DatabaseConnection() throws InitNotCompleted until
                // SetupDatabaseConnection runs again. When no connection was ever created, the old
                // holder is left in place.
                DatabaseConnectionHolder = null;
            } 
            else
            {
                Logger.Debug(DEBUG_TAG, "No database connection has been created, nothing to close.");
            }
        }

        /// <summary>
        /// Normalizes the key and stores it in secure storage. The database is rekeyed only when it
        /// is encrypted and already has a different key. A first key, as from AddEncryption, or an
        /// empty one, as from RemoveEncryption, is only stored.
        /// </summary>
        public async Task SetEncryptionKey(string key)
        {
            if (!IsInitialized)
            {
                throw new SharedCoreException(SharedCoreErrorCode.InitNotCompleted);
            }
            key = CreateKey(key);
            if (!String.IsNullOrEmpty(encryptionKey) && encryptionKey != key && IsEncrypted)
            {
                Logger.Info(DEBUG_TAG, "Encryptionkey has changed, Rekeying database");
                // Rekey runs through the current connection, which still uses the old key, so it
                // must come before the reset.
                await RekeyDatabase(key);
                // We must have a new connection to the database to start using the new key.
                await ResetDatabaseConnection();
                SetupDatabaseConnection(DatabaseFile);
            }
            // The new connection's factory reads this field on first use, so it must be assigned
            // before anything touches the connection set up above.
            encryptionKey = key;
            Logger.Info(DEBUG_TAG, $"Storing encryption key {StringExtensions.MaskWithStars(key)}");
            await SecureStorage.SetAsync(SecureStorageEncryptionKey, key);
        }

        /// <summary>
        /// Closes the connection, resets the pool and deletes the file, retrying any exception up
        /// to 10 times. Returns false when a file path is set but no file exists, and true for
        /// in-memory databases. If every try fails the exception propagates and no new connection
        /// is set up.
        /// </summary>
        public async Task<bool> DestroyDatabase()
        {
            Logger.Info(DEBUG_TAG, "Closing and deleting database...");
            var retVal = await AttemptAndRetry<Exception, bool>(async () =>
            {
                if (DatabaseConnectionHolder?.IsValueCreated ?? false)
                {
                    Logger.Info(DEBUG_TAG, "Trying to close all active database connections...");
                    await DatabaseConnection().CloseAsync();
                    // Cleared here so a retry after a later failure does not close the same
                    // connection twice.
                    DatabaseConnectionHolder = null;
                    Logger.Info(DEBUG_TAG, "All active connection was successfully closed!");
                }

                SQLite.SQLiteAsyncConnection.ResetPool();
                if (!String.IsNullOrWhiteSpace(DatabaseFile))
                {
                    Logger.Info(DEBUG_TAG, "We are supposed to have a database file, searching for it...");
                    var dbFileExisted = File.Exists(DatabaseFile);
                    if (dbFileExisted)
                    {
                        Logger.Info(DEBUG_TAG, "Database file found, trying to delete...");
                        // Forcing collection and finalizers gives any unreferenced connection a
                        // chance to release its file handle before the delete.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        await DeleteDatabaseFile(this.DatabaseFile);
                    }
                    else
                    {
                        Logger.Info(DEBUG_TAG, "No database file found when it was supposed to, aborting destroy...");
                        return false;
                    }
                }
                else
                {
                    Logger.Info(DEBUG_TAG, "Databse is probably in memory, skipping attempt to delete any file...");
                }
                return true;
            });

            // Setup a new database connection for the next internal build call
            SetupDatabaseConnection(DatabaseFile);
            return retVal;
        }

        /// <summary>
        /// Encrypts a plain database by exporting it into a keyed temp file and copying that over
        /// the original. Returns false without changes when already encrypted.
        /// </summary>
        public async Task<bool> AddEncryption(string key)
        {
            if (IsEncrypted)
            {
                return false; //Database was already encrypted!
            }
            key = CreateKey(key);

            Logger.Info(DEBUG_TAG, $"Adding database encryption using key {StringExtensions.MaskWithStars(key)}...");
            var tempFile = Path.Combine(FileSystem.AppDataDirectory, "tempFile.db");
            // Ensure the temp-file path is deleted
            if (File.Exists(tempFile))
            {
                await DeleteDatabaseFile(tempFile);
            }
            // ATTACH takes no bound parameters here, so the path and key go into the SQL text with
            // single quotes doubled to stay inside the literal.
            await DatabaseConnection().ExecuteScalarAsync<string>($"ATTACH DATABASE '{tempFile.Replace("'", "''")}' AS encrypted KEY '{key.Replace("'", "''")}';");
            // sqlcipher_export copies every table and its rows from the main database into the
            // attached one, encrypting as it writes.
            await DatabaseConnection().ExecuteScalarAsync<string>("SELECT sqlcipher_export('encrypted');");
            await DatabaseConnection().ExecuteScalarAsync<string>("DETACH DATABASE encrypted;");

            // The connection must be closed before the original file can be deleted. The original
            // must be gone because File.Copy does not overwrite an existing file.
            await ResetDatabaseConnection();
            await DeleteDatabaseFile(DatabaseFile);

            File.Copy(tempFile, DatabaseFile);
            await DeleteDatabaseFile(tempFile);

            // Set before SetEncryptionKey. With encryptionKey still empty there, no rekey is
            // attempted and the key is only stored. The key is written before the encrypted flag,
            // so by the time the flag reads true the key is already in secure storage.
            IsEncrypted = true;
            Logger.Info(DEBUG_TAG, "Database encryption added.");
            await SetEncryptionKey(key);
            await SecureStorage.SetAsync(SecureStorageIsEncyptedKey, IsEncrypted.ToString());
            // The new connection opens the copied file with the stored key.
            SetupDatabaseConnection(DatabaseFile);
            return true;
        }
        public async Task<bool> RemoveEncryption()
        {
            if (!IsEncrypted)
            {
                return false; //Db was not encrypted, nothing to remove!
            }
            Logger.Info(DEBUG_TAG, "Removing database encryption...");
            var tempFile = Path.Combine(FileSystem.AppDataDirectory, "tempFile.db");
            // An empty KEY attaches an unencrypted database, so the export below writes plain
            // text.
            await DatabaseConnection().ExecuteScalarAsync<string>($"ATTACH DATABASE '{tempFile.Replace("'", "''")}' AS plaintext KEY '';");
            await DatabaseConnection().ExecuteScalarAsync<string>("SELECT sqlcipher_export('plaintext');");
            await DatabaseConnection().ExecuteScalarAsync<string>("DETACH DATABASE plaintext;");

            await ResetDatabaseConnection();
            await DeleteDatabaseFile(DatabaseFile);

            File.Copy(tempFile, DatabaseFile);
            await DeleteDatabaseFile(tempFile);

            // Cleared first so SetEncryptionKey stores the empty key without trying to rekey.
            IsEncrypted = false;
            await SetEncryptionKey(String.Empty);
            await SecureStorage.SetAsync(SecureStorageIsEncyptedKey, IsEncrypted.ToString());
            Logger.Info(DEBUG_TAG, "Database encryption removed.");
            SetupDatabaseConnection(DatabaseFile);
            return true;
        }

        public async Task<bool> ExtractDatabase()
        {
            throw new SharedCoreException(SharedCoreErrorCode.FunctionNotSupported);
        }

        /// <summary>
        /// Prepares an SQLite database, and adds encryption to an unencrypted database file if encryption is enforced
        /// </summary>
        /// <param name="analytics">The analytics used to track critical exceptions</param>
        /// <param name="databaseFile">The database file (can be null/empty, and then the database will run in memory, but not encrypted).</param>
        /// <param name="enforceEncryption">Whether an unencrypted database file should get encryption added</param>
        /// <returns></returns>
        public virtual async Task<bool> Initialize(IAnalytics analytics, string databaseFile = "", bool enforceEncryption = false)
        {
            analyticsManager = analytics;
            if (!String.IsNullOrWhiteSpace(databaseFile))
            {
                Logger.Info(DEBUG_TAG, $"Initialize SQLite-Storage using, database file: {StringExtensions.MaskWithStars(databaseFile)}");
                // A relative name is placed in the app data directory; Path.Combine returns an
                // absolute databaseFile unchanged.
                DatabaseFile = Path.Combine(FileSystem.AppDataDirectory, databaseFile);

                var encrypedSetting = await SecureStorage.GetAsync(SecureStorageIsEncyptedKey);
                // No stored setting keeps the current IsEncrypted value. A stored value other than
                // True or False makes bool.Parse throw.
                if (!String.IsNullOrEmpty(encrypedSetting))
                {
                    IsEncrypted = bool.Parse(encrypedSetting);
                }

                Logger.Info(DEBUG_TAG, $"Initialize SQLite-Storage using Encryption: { IsEncrypted } based on setting: { encrypedSetting }");

                if (IsEncrypted)
                {
                    // The key is loaded only for an encrypted file and may be null. The connection
                    // factory handles a missing key by deleting the file.
                    var dbKey = await SecureStorage.GetAsync(SecureStorageEncryptionKey);
                    Logger.Info(DEBUG_TAG, $"Loaded encryption key {StringExtensions.MaskWithStars(dbKey)}");
                    this.encryptionKey = dbKey;
                }
            }
            else
            {
                Logger.Info(DEBUG_TAG, "Initialize unencypted database in memory since no file was provided.");
                IsEncrypted = false;
            }

            // Must be true before the connection is first used, since the factory throws
            // otherwise.
            IsInitialized = true;
            Logger.Info(DEBUG_TAG, "Database intialized, creating new connection...");
            SetupDatabaseConnection(DatabaseFile);


            // Encryption is only enforced for a file database that isn't encrypted yet; in-memory
            // databases stay plain.
            if (!String.IsNullOrEmpty(DatabaseFile) && !IsEncrypted)
            {
                // The database file is unencrypted, so if we should enforce encryption, add it
                if (enforceEncryption)
                {
                    Logger.Info(DEBUG_TAG, $"Detected unencrypted database when EnforceEncryption = {enforceEncryption}. Adding Encryption...");
                    // A GUID in "N" format is already 32 hex digits, so CreateKey leaves it as is.
                    await AddEncryption(System.Guid.NewGuid().ToString("N"));
                }
            }

            return true;
        }
        /// <summary>
        /// Tries to create a table in the database for the given Type
        /// </summary>
        /// <typeparam name="T">The type/class for the requested table</typeparam>
        /// <exception cref="BaseSQLiteException"></exception>
        /// <returns></returns>
        internal async Task CreateTable<T>() where T : class, new()
        {
            try
            {
                await DatabaseConnection()
                    .EnableWriteAheadLoggingAsync().ConfigureAwait(false); // It is recommended that "WriteAheadLogging" should be enabled when working with SQLCipher

                Logger.Debug(DEBUG_TAG, $"Creating table {typeof(T).FullName}");
                var createTableResult = await AttemptAndRetry(() => DatabaseConnection().CreateTableAsync<T>()).ConfigureAwait(false);
                if (createTableResult == CreateTableResult.Created || createTableResult == CreateTableResult.Migrated)
                {
                    // TryAdd keeps the first semaphore if two callers create the same table at
                    // once.
                    DatabaseTables.TryAdd(typeof(T), new SemaphoreSlim(1));
                }
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, $"Critical Exception when CreateTable: {typeof(T).FullName} Exception: {e}", e);
                throw;
            }
        }
        /// <summary>
        /// Attempts an raw-SQL query on the database
        /// </summary>
        /// <typeparam name="T">The Sqlite-object type it is expected to return</typeparam>
        /// <typeparam name="D">The SharedCore-type it will be converted to and returned (if any)</typeparam>
        /// <returns>A List of converted objects found,</returns>
        public async Task<List<D>> ExecuteRaw<T, D>(string sql, params object[] parameters) where T : IMappedModelObject, new()
                                                                                              where D : class, new()
        {
            var modelCollection = new List<D>();
            try
            {
                Logger.Developer(DEBUG_TAG, $"Executing DeferredQuery cammand: {StringExtensions.MaskWithStars(sql)} with parameters: {StringExtensions.MaskWithStars(String.Join(", ", parameters))}");
                var result = await DatabaseConnection().DeferredQueryAsync<T>(sql, parameters);
                foreach (T item in result)
                {
                    modelCollection.Add(Mapper.MapToModel<T, D>(item, default));
                }

            }
            catch (Exception e)
            {
                // Errors are logged and swallowed. The caller gets whatever was mapped before the
                // failure, possibly an empty list, and no retry is applied.
                Logger.Error(DEBUG_TAG, $"Exception while executing Scalar, exception: {e}", e);
            }
            return modelCollection;
        }
        /// <summary>
        /// Removes all of the existing data for an single table
        /// </summary>
        /// <typeparam name="T">The Sqlite-object type it is expected to return</typeparam>
        /// <typeparam name="D">The SharedCore-type it will be converted to and returned (if any)</typeparam>
        /// <exception cref="BaseSQLiteException"></exception>
        /// <returns></returns>
        public async Task ClearTable<T, D>() where T : class, new()
        {
            try
            {
                // Created first so deleting from a table that never existed does not fail.
                if (!DatabaseTables.ContainsKey(typeof(T)))
                {
                    await CreateTable<T>();
                }
                Logger.Debug(DEBUG_TAG, $"Clearing table {typeof(T).FullName}");
                await AttemptAndRetry(() => DatabaseConnection().DeleteAllAsync<T>(), 10);

                // The event carries the model type D and an empty ObjectId, since no single object
                // is meant.
                Cleared?.Invoke(this, new BaseSQLiteStorageEventArgs(typeof(D), String.Empty));
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, $"Critical Exception when ClearTable: {typeof(T).FullName} Exception: {e}", e);
                throw;
            }
        }
        /// <summary>
        /// Attempts to wholesale replace the contents in a table at once.
        /// </summary>
        /// <typeparam name="T">The Sqlite-object type it is expected to return</typeparam>
        /// <typeparam name="D">The SharedCore-type it will be converted to and returned (if any)</typeparam>
        /// <param name="os"></param>
        /// <exception cref="BaseSQLiteException"></exception>
        /// <returns>An IEnumerable of the inserted objects, converted back to its </returns>
        public async Task<IEnumerable<T>> BulkInsertObjects<T, D>(IEnumerable<D> os)
                                                                  where T : SQLiteBaseObject, new()
                                                                  where D : BaseObject
        {
            if (!DatabaseTables.ContainsKey(typeof(T)))
            {
                await CreateTable<T>().ConfigureAwait(false);
            }
            Logger.Developer(DEBUG_TAG, $"Insert bulk of objects in {typeof(T).FullName}");

            var dataObjects = new List<T>();
            // Mapping runs outside the try, so its exceptions propagate without being logged or
            // tracked. A null sequence throws here.
            foreach (var o in os)
            {
                dataObjects.Add(Mapper.MapFromModel(o, default(T)));
            }

            try
            {
                // The second argument runs the whole insert in one transaction, so a failed
                // attempt leaves no partial batch and a retry inserts the full list again. No
                // Inserted events are raised and the table semaphore is not taken.
                await AttemptAndRetry(async () => await DatabaseConnection().InsertAllAsync(dataObjects, true), 10).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, $"Critical Exception when BulkInsertObjects: {typeof(T).FullName} Exception: {e}", e);
                TrackCriticalException(e, typeof(T).FullName);
                throw;
            }
            return dataObjects;
        }

        /// <summary>
        /// Inserts or Updates an single object 
        /// </summary>
        /// <typeparam name="T">The Sqlite-object type it is expected to return</typeparam>
        /// <typeparam name="D">The SharedCore-type it will be converted to and returned (if any)</typeparam>
        /// <param name="modelObject"></param>
        /// <exception cref="BaseSQLiteException"></exception>
        /// <returns>The Sqlite-object type that was inserted/updated in the database</returns>
        public Task<T> InsertOrUpdateObject<T, D>(D modelObject)
            where T : SQLiteIdentifiableObject, new() where D : IdentifiableObject
        {
            // Matches on the model's ObjectId, captured when the call is made.
            return this.InsertOrUpdateObject<T, D>(modelObject, x => x.ObjectId == modelObject.ObjectId);
        }
        /// <summary>
        /// Inserts or Updates an single object 
        /// </summary>
        /// <typeparam name="T">The Sqlite-object type it is expected to return</typeparam>
        /// <typeparam name="D">The SharedCore-type it will be converted to and returned (if any)</typeparam>
        /// <param name="modelObject"></param>
        /// <param name="predicate">The predicate used when finding an existing object</param>
        /// <exception cref="BaseSQLiteException"></exception>
        /// <returns>The Sqlite-object type that was inserted/updated in the database</returns>
        public async Task<T> InsertOrUpdateObject<T, D>(D modelObject, Expression<Func<T, bool>> predicate) where T : SQLiteBaseObject, new() where D : BaseObject
        {
            Logger.Developer(DEBUG_TAG, $"Insert or update object {modelObject} in {typeof(T).FullName}");
            T dataObject = default;
            SemaphoreSlim tableMutex = null;
            try
            {
                if (!DatabaseTables.ContainsKey(typeof(T)))
                {
                    await CreateTable<T>().ConfigureAwait(false);
                }
                if (DatabaseTables.TryGetValue(typeof(T), out SemaphoreSlim mutex))
                {
                    tableMutex = mutex;
                }

                // The per-table semaphore makes the find and the following insert or update one
                // step, so two concurrent calls for the same new object cannot both miss and
                // insert twice. It only guards against other InsertOrUpdateObject calls.
                await tableMutex.WaitAsync();

                if (predicate != null)
                {
                    dataObject = await AttemptAndRetry(async () =>
                    {
                        return await DatabaseConnection().FindAsync<T>(predicate);
                    }).ConfigureAwait(false);
                }
                else // Shouldn't really be here, it will remove the id in the model if it doesn't find it using the same database-id, meaning it should be inserted primarily since we never get the databaseid outside of this service call
                {
                    dataObject = await AttemptAndRetry(async () =>
                    {
                        return await DatabaseConnection().FindAsync<T>(x => x.DatabaseId == modelObject.DatabaseId);
                    }).ConfigureAwait(false);
                }

                if (dataObject == null)
                {
                    Logger.Developer(DEBUG_TAG, "Insert -- new stuff");
                    dataObject = Mapper.MapFromModel(modelObject, default(T));
                    await AttemptAndRetry(async () => await DatabaseConnection().InsertAsync(dataObject)).ConfigureAwait(false);
                    if (modelObject is IdentifiableObject identifiableObject)
                    {
                        // Events are raised while the table semaphore is still held. A handler
                        // that synchronously waits on InsertOrUpdateObject for the same T never
                        // acquires it.
                        Inserted?.Invoke(this, new BaseSQLiteStorageEventArgs(typeof(D), identifiableObject.ObjectId));
                    }
                }
                else
                {
                    Logger.Developer(DEBUG_TAG, "Update -- old stuff");
                    dataObject = Mapper.MapFromModel(modelObject, dataObject);
                    await AttemptAndRetry(async () => await DatabaseConnection().UpdateAsync(dataObject)).ConfigureAwait(false);
                    if (modelObject is IdentifiableObject identifiableObject)
                    {
                        Updated?.Invoke(this, new BaseSQLiteStorageEventArgs(typeof(D), identifiableObject.ObjectId));
                    }
                }
                // Set the primary key after insert/update to keep modelObject updated
                modelObject.SetDatabaseId(dataObject.DatabaseId);
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, $"Critical Exception when InsertOrUpdateObject: {typeof(T).FullName} Exception: {e}", e);
                TrackCriticalException(e, typeof(T).FullName);
                throw;
            }
            finally
            {
                // tableMutex stays null when CreateTable failed, so nothing is released that was
                // not taken.
                tableMutex?.Release();
            }
            Logger.Developer(DEBUG_TAG, "Returning DB-object");
            return dataObject;
        }

        /// <summary>
        /// Attempts to find an single object in the storage
        /// </summary>
        /// <typeparam name="T">The Sqlite-object type it is expected to return</typeparam>
        /// <param name="objectId">Uses the default objectId, but can be overridden with a predicate</param>
        /// <returns>The Sqlite-object type that was inserted/updated in the database</returns>
        /// <exception cref="BaseSQLiteException"></exception>
        public Task<D> FindAndExtractObject<T, D>(string objectId)
                                                                where T : SQLiteIdentifiableObject, new()
                                                                where D : IdentifiableObject, new()
        {
            return this.FindAndExtractObject<T, D>(u => u.ObjectId == objectId);
        }

        /// <summary>
        /// Attempts to find an single object in the storage
        /// </summary>
        /// <typeparam name="T">The Sqlite-object type it is expected to return</typeparam>
        /// <param name="predicate">The predicate used when finding an existing object</param>
        /// <returns>The Sqlite-object type that was inserted/updated in the database</returns>
        /// <exception cref="BaseSQLiteException"></exception>
        public async Task<D> FindAndExtractObject<T, D>(Expression<Func<T, bool>> predicate)
                                                        where T : SQLiteBaseObject, new()
                                                        where D : BaseObject, new()
        {
            Logger.Developer(DEBUG_TAG, $"Finding object from {typeof(T).FullName}");

            T result;
            try
            {
                if (!DatabaseTables.ContainsKey(typeof(T)))
                {
                    await CreateTable<T>().ConfigureAwait(false);
                }
                result = await AttemptAndRetry(async () => await DatabaseConnection().FindAsync<T>(predicate)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, $"Critical Exception when FindAndExtractObject: {typeof(T).FullName} Exception: {e}", e);
                TrackCriticalException(e, typeof(T).FullName);
                throw;
            }
            // Returns null when nothing matches. Mapping runs outside the try, so its errors are
            // not tracked.
            if (result != null)
            {
                return Mapper.MapToModel<T, D>(result, default);
            }
            return default;
        }
        /// <summary>
        /// Attempts to find one or more objects in the storage
        /// </summary>
        /// <typeparam name="T">The Sqlite-object type it is expected to return</typeparam>
        /// <typeparam name="D">The SharedCore-type it will be converted to and returned (if any)</typeparam>
        /// <param name="predicate">The predicate used when finding the objects, all objects are returned if not provided</param>
        /// <exception cref="BaseSQLiteException"></exception>
        /// <returns></returns>
        public async Task<C> FindAndExtractObjects<T, D, C>(Expression<Func<T, bool>> predicate = null)
                                                        where T : SQLiteBaseObject, new()
                                                        where D : BaseObject, new()
                                                        where C : List<D>, new()
        {
            Logger.Developer(DEBUG_TAG, $"Finding and extracting objects from {typeof(T).FullName} using predicate: {predicate}");
            var objects = new C();
            try
            {
                if (!DatabaseTables.ContainsKey(typeof(T)))
                {
                    await CreateTable<T>().ConfigureAwait(false);
                }
                var query = DatabaseConnection().Table<T>();
                // A null predicate returns every row.
                if (predicate != null)
                {
                    query = query.Where(predicate);
                }
                var results = await AttemptAndRetry(async () => await query.ToListAsync()).ConfigureAwait(false);
                foreach (var result in results)
                {
                    objects.Add(Mapper.MapToModel<T, D>(result, default));
                }

            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, $"Critical Exception when FindAndExtractObjects: {typeof(T).FullName} Exception: {e}", e);
                TrackCriticalException(e, typeof(T).FullName);
                throw;
            }
            return objects;
        }
        /// <summary>
        /// Attempts to find and remove an single object in the storage
        /// </summary>
        /// <typeparam name="T">The Sqlite-object type it is expected to return</typeparam>
        /// <typeparam name="D">The SharedCore-type it will be converted to and returned (if any)</typeparam>
        /// <param name="objectId">Uses the default objectId, but can be overridden with a predicate</param>
        /// <exception cref="BaseSQLiteException"></exception>
        /// <returns>The SQLiteObject-type of the object that was found and removed</returns>
        public Task<T> FindAndRemoveObject<T, D>(string objectId) where T : SQLiteIdentifiableObject, new()
        {
            return this.FindAndRemoveObject<T, D>(u => u.ObjectId == objectId);
        }

        /// <summary>
        /// Attempts to find and remove an single object in the storage
        /// </summary>
        /// <typeparam name="T">The Sqlite-object type it is expected to return</typeparam>
        /// <typeparam name="D">The SharedCore-type it will be converted to and returned (if any)</typeparam>
        /// <param name="predicate">The predicate used when finding an existing object</param>
        /// <exception cref="BaseSQLiteException"></exception>
        /// <returns>The SQLiteObject-type of the object that was found and removed</returns>
        public async Task<T> FindAndRemoveObject<T, D>(Expression<Func<T, bool>> predicate) where T : SQLiteBaseObject, new()
        {
            var dataObject = default(T);

            Logger.Developer(DEBUG_TAG, "Removing from " + typeof(T).FullName);

            try
            {
                if (!DatabaseTables.ContainsKey(typeof(T)))
                {
                    await CreateTable<T>().ConfigureAwait(false);
                }
                // Find and delete are separate calls with no table semaphore; the delete uses the
                // found row's primary key.
                dataObject = await AttemptAndRetry(async () =>
                {
                    return await DatabaseConnection().FindAsync<T>(predicate);
                }).ConfigureAwait(false);
                if (dataObject != null)
                {
                    await AttemptAndRetry(async () =>
                    {
                        return await DatabaseConnection().DeleteAsync<T>(dataObject.DatabaseId);
                    }).ConfigureAwait(false);
                    // Only identifiable rows raise Removed, tagged with the model type D.
                    if (dataObject is SQLiteIdentifiableObject param)
                    {
                        Removed?.Invoke(this, new BaseSQLiteStorageEventArgs(typeof(D), param.ObjectId));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, $"Critical Exception when FindAndRemoveObject: {typeof(T).FullName} Exception: {e}", e);
                TrackCriticalException(e, typeof(T).FullName);
                throw;
            }
            return dataObject;
        }
        /// <summary>
        /// Attempts to find and remove one or more objects in the storage
        /// </summary>
        /// <typeparam name="T">The Sqlite-object type it is expected to return</typeparam>
        /// <typeparam name="D">The SharedCore-type it will be converted to and returned (if any)</typeparam>
        /// <param name="predicate">The predicate used when finding the objects, all objects are removed if not provided</param>
        /// <exception cref="BaseSQLiteException"></exception>
        /// <returns>The SQLiteObject-types of the objects that was found and removed</returns>
        public async Task<List<T>> FindAndRemoveObjects<T, D>(Expression<Func<T, bool>> predicate = null) where T : SQLiteBaseObject, new()
        {
            Logger.Developer(DEBUG_TAG, $"Finding and removing objects from {typeof(T).FullName} using predicate: {predicate}");
            var removedObjects = new List<T>();
            var nbrOfRemovedObjects = 0;
            try
            {
                if (!DatabaseTables.ContainsKey(typeof(T)))
                {
                    await CreateTable<T>().ConfigureAwait(false);
                }
                var query = DatabaseConnection().Table<T>();
                if (predicate != null)
                {
                    query = query.Where(predicate);
                }
                var queryResult = await AttemptAndRetry(async () => await query.ToListAsync()).ConfigureAwait(false);
                // Rows are deleted one by one outside a transaction. If a delete fails after its
                // retries, earlier rows stay deleted, their Removed events have fired, and the
                // exception propagates without the list.
                foreach (var dataObject in queryResult)
                {
                    await AttemptAndRetry(async () =>
                    {
                        return await DatabaseConnection().DeleteAsync<T>(dataObject.DatabaseId);
                    }).ConfigureAwait(false);
                    removedObjects.Add(dataObject);
                    if (dataObject is SQLiteIdentifiableObject param)
                    {
                        Removed?.Invoke(this, new BaseSQLiteStorageEventArgs(typeof(D), param.ObjectId));
                    }
                    nbrOfRemovedObjects++;
                }
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, $"Critical Exception when FindAndRemoveObjects: {typeof(T).FullName} Exception: {e}", e);
                TrackCriticalException(e, typeof(T).FullName);
                throw;
            }
            return removedObjects;
        }


        #region transaction handling
        /// <summary>
        /// Start an transaction in the storage
        /// </summary>
        /// <exception cref="BaseSQLiteException"></exception>
        /// <returns></returns>
        public async Task BeginTransaction()
        {
            try
            {
                // Only one transaction at a time. NonAsyncConnection is non-null only between a
                // successful Begin and the next Commit or Rollback.
                if (this.IsInTransaction())
                {
                    Logger.Warn(DEBUG_TAG, "Already in a Transaction, unable to Begin a new");
                    throw new InvalidOperationException("Already in a Transaction");
                }
                Logger.Debug(DEBUG_TAG, "Beginning transaction");
                await DatabaseConnection().EnableWriteAheadLoggingAsync().ConfigureAwait(false);
                NonAsyncConnection = this.DatabaseConnection().GetConnection();
                // Holding the connection lock keeps queued async operations off the connection
                // while BEGIN runs.
                using (NonAsyncConnection.Lock())
                {
                    NonAsyncConnection.BeginTransaction();
                }
            }
            catch (Exception e)
            {
                // Reset so IsInTransaction reports false after a failed begin.
                NonAsyncConnection = null;
                this.TrackCriticalException(e, "Attempting to enter transaction.");
                throw;
            }
        }
        /// <summary>
        /// End an transaction in the storage with an rollback
        /// </summary>
        /// <exception cref="BaseSQLiteException"></exception>
        /// <returns></returns>
        public Task RollbackTransaction()
        {
            try
            {
                if (!this.IsInTransaction())
                {
                    Logger.Warn(DEBUG_TAG, "Not in a Transaction, unable to Rollback");
                    throw new InvalidOperationException("Not in a Transaction");
                }
                Logger.Debug(DEBUG_TAG, "Rollback transaction");
                // A using statement accepts a null resource, so a missing connection does not
                // throw here.
                using (NonAsyncConnection?.Lock())
                {
                    NonAsyncConnection?.Rollback();
                }
            }
            catch (Exception e)
            {
                this.TrackCriticalException(e, "Attempting to rollback transaction.");
                throw;
            }
            finally
            {
                // A rollback may undo CREATE TABLE statements run inside the transaction, so the
                // table cache is cleared and tables are created again on next use. The connection
                // reference is dropped even when the rollback fails.
                DatabaseTables.Clear();
                NonAsyncConnection = null;
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// End an transaction in the storage with an commit
        /// </summary>
        /// <exception cref="BaseSQLiteException"></exception>
        /// <returns></returns>
        public Task CommitTransaction()
        {
            try
            {
                if (!this.IsInTransaction())
                {
                    Logger.Warn(DEBUG_TAG, "Not in a Transaction, unable to Commit");
                    throw new InvalidOperationException("Not in a Transaction");
                }
                Logger.Debug(DEBUG_TAG, "Committing transaction");
                using (NonAsyncConnection?.Lock())
                {
                    NonAsyncConnection?.Commit();
                }
            }
            catch (Exception e)
            {
                this.TrackCriticalException(e, "Attempting to commit transaction.");
                throw;
            }
            finally
            {
                // Dropped even when the commit fails. Tables created inside the transaction are
                // committed, so the table cache is kept.
                NonAsyncConnection = null;
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// Check if database is currently in an transaction
        /// </summary>
        /// <exception cref="BaseSQLiteException"></exception>
        /// <returns>A boolean indicating if the current database is in an transaction</returns>
        public bool IsInTransaction()
        {
            // No captured connection means no transaction was begun here.
            if (NonAsyncConnection == null)
            {
                return false;
            }
            try
            {
                Logger.Debug(DEBUG_TAG, "Checking if in Transaction");
                using (NonAsyncConnection.Lock())
                {
                    return NonAsyncConnection.IsInTransaction;
                }
            }
            catch (Exception e)
            {
                this.TrackCriticalException(e, "Attempting to check if in Transaction.");
                throw;
            }
        }
        #endregion

        public long GetDatabaseSize()
        {
            return 0;
        }

        /// <summary>
        /// Null becomes empty, dashes are removed and the result is cut to 32 characters. A
        /// 36-character GUID in the default format loses its four dashes and becomes 32; a
        /// 40-character key without dashes keeps its first 32. Applied again to its own output it
        /// changes nothing.
        /// </summary>
        private string CreateKey(string key)
        {
            if (key == null)
            {
                return String.Empty;
            }
            key = key.Replace("-", "");
            if (key.Length > 32)
            {
                key = key.Substring(0, 32);
            }
            return key;
        }

        /// <summary>
        /// A missing file counts as success. Any exception is retried up to 10 times with waits of
        /// 200 ms times the attempt number, then propagates.
        /// </summary>
        private async Task DeleteDatabaseFile(string filename)
        {
            bool success = await AttemptAndRetry<Exception, bool>(() =>
            {
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
                return Task.FromResult(true);
            });

            if (success)
            {
                Logger.Info(DEBUG_TAG, "Database file successfully deleted!");
            }
            else
            {
                Logger.Error(DEBUG_TAG, "Failed to delete database file!");
            }
        }

        private async Task<bool> RekeyDatabase(string newKey)
        {
            // Only an encrypted database is rekeyed; otherwise nothing runs and false is returned.
            if (IsEncrypted)
            {
                newKey = CreateKey(newKey);
                Logger.Info(DEBUG_TAG, $"Rekeying database with new key {StringExtensions.MaskWithStars(newKey)}");
                await DatabaseConnection().ExecuteScalarAsync<string>($"PRAGMA rekey = '{newKey.Replace("'", "''")}'");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing when no analytics was given.
        /// </summary>
        private void TrackCriticalException(Exception exception, string objectAccessed)
        {
            analyticsManager?.TrackError(exception, new Dictionary<string, string> { { "ModifiedObject", objectAccessed } });
        }

        /// <summary>
        /// Retries any exception of type E. With numRetries 10 there are 11 tries, waiting 200,
        /// 400, ... 2000 ms, 11000 ms in all.
        /// </summary>
        private static Task<T> AttemptAndRetry<E, T>(Func<Task<T>> action, int numRetries = 10) where E : Exception
        {
            TimeSpan pollyRetryAttempt(int attemptNumber)
            {
                return TimeSpan.FromMilliseconds(200 * attemptNumber);
            }
            return Policy.Handle<E>().WaitAndRetryAsync(numRetries, pollyRetryAttempt).ExecuteAsync(action);
        }
        /// <summary>
        /// Retries only SQLiteException; other exceptions propagate at once. Waits grow as
        /// 2^attempt ms: with 10 retries that is 2, 4, ... 1024 ms, 2046 ms in all over 11 tries.
        /// </summary>
        private static Task<T> AttemptAndRetry<T>(Func<Task<T>> action, int numRetries = 10)
        {
            TimeSpan pollyRetryAttempt(int attemptNumber)
            {
                return TimeSpan.FromMilliseconds(Math.Pow(2, attemptNumber));
            }
            return Policy.Handle<SQLiteException>().WaitAndRetryAsync(numRetries, pollyRetryAttempt).ExecuteAsync(action);
        }
    }
}
