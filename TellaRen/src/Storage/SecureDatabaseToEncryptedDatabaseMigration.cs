/*
 * Moves stored settings from an older encrypted SQLite file into the current settings store. A
 * preference value marks whether the older format is present; IsMigrationNeeded reads it and
 * DoMigration performs the move. DoMigration reads fifteen values from the old file first, makes
 * sure the target database has encryption, writes each value through the settings manager, then
 * clears the marker and deletes the old file. Because the marker is cleared only after every
 * write, a failure during the writes leaves it set and the migration is attempted again on the
 * next check.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SharedCore.Device;
using SharedCore.Logging;
using SharedCore.Settings;
using SharedCore.Settings.Model;
using SharedCore.Storage.BaseSQLite;
using SQLite;
using DalviDex.AssistedLiving.Settings;

namespace TellaRen.Storage
{
    internal static class SecureDatabaseToEncryptedDatabaseMigration
    {
        private const string DEBUG_TAG = "SecureDatabaseToEncryptedDatabaseMigration";

        /// <summary>
        /// This static class handles migration from the old "secure database" transparent encrypted databasde stuff. This naming of the class should likely
        /// change in next version since it is no longer valid, and the migration will not be needed anymore after this release.
        /// </summary>
        public static bool IsMigrationNeeded()
        {
            // Reads the "StorageVersion" entry from the named preference store; when the entry is
            // missing the supplied default is returned and the match below fails.
            string storageVersion = SharedEssentials.GetPreferences.Get("StorageVersion", string.Empty, "TellaRenStorage");

            // Case-insensitive substring match, so any stored value containing the word counts,
            // for example "Encrypted-v2".
            if (storageVersion.Contains("encrypted", StringComparison.OrdinalIgnoreCase))
            {
                Logger.Info(DEBUG_TAG, "Detected old-style encrypted database");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Expects the old database file to exist and to be readable without a key here; nothing is
        /// written to the target until every value has been read.
        /// </summary>
        public static async Task DoMigration(ISettingsManager settingsManager, IBaseSQLiteStorage targetDatabase)
        {
            // The old file always sits at this fixed name in the app data directory, the same path
            // deleted at the end.
            string databaseFile = Path.Combine(SharedEssentials.GetFileSystem.AppDataDirectory, "encrypted.contents.db3");

            // Reading happens before the target is touched, so a failure to open the old file
            // leaves the target database unchanged.
            var migrationData = ReadMigrationDataFromOldEncryptedDatabase(databaseFile);

            if (!targetDatabase.IsEncrypted)
            {
                // A random 32-hex-digit GUID is used as a temporary key only to switch encryption
                // on; the comment below describes why it cannot be empty.
                Logger.Info(DEBUG_TAG, "Target database isnt encrypted, but should be, lets add encryption");

                /*
                 * Add random key, it can unfortunately not be empty because of hardcoded checks in the database code. We will then write the correct key from the migration data into the database.
                 * Old-style encryption would sometimes absolutely not change the key and throw result in an encryption error when using the old key, which this situation mirrors.
                 */
                await targetDatabase.AddEncryption(Guid.NewGuid().ToString("N"));
            }
            else
            {
                //This should not be possible and might lead to betrayal of trust and instant crash.
                Logger.Info(DEBUG_TAG, "Target database already is encrypted, lets just migrate the data");
            }

            // Values are written in a fixed order, one awaited call each; if one call throws, the
            // later settings are not written and the marker stays set.
            Logger.Info(DEBUG_TAG, "Attempting to insert migration data to new-style encrypted database");

            //Migrate the data
            await settingsManager.UpdateCoreSetting(SharedSettingTypes.ApplicationId, migrationData.ApplicationId);
            await settingsManager.UpdateCoreSetting(SharedSettingTypes.AppToken, migrationData.AppToken);
            await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.ApiKey, migrationData.CareApiKey);
            await settingsManager.UpdateCoreSetting(SharedSettingTypes.CoreToken, migrationData.CoreToken);
            await settingsManager.UpdateCoreSetting(SharedSettingTypes.CustomerName, migrationData.CustomerName);
            await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.DataSecurityType, migrationData.DataSecurity);
            await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.DeviceBluetoothAddress, migrationData.DeviceBluetoothAddress);
            await settingsManager.UpdateCoreSetting(SharedSettingTypes.DeviceId, migrationData.DeviceId);
            await settingsManager.UpdateCoreSetting(SharedSettingTypes.DeviceName, migrationData.DeviceName);
            await settingsManager.UpdateCoreSetting(SharedSettingTypes.Identifier, migrationData.Identifier);
            await settingsManager.UpdateCoreSetting(SharedSettingTypes.LicenseKey, migrationData.LicenseKey);
            await settingsManager.UpdateCoreSetting(SharedSettingTypes.PhoneNumber, migrationData.PhoneNumber);
            await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.SystemLockProtocolType, migrationData.SystemLockProtocol);
            await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.SystemVersion, migrationData.SystemVersion);
            await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.WebServiceURL, migrationData.WebServiceURL);

            Logger.Info(DEBUG_TAG, "Clearing old-style encyption settings");
            // Clearing the marker makes IsMigrationNeeded return false from now on, so this is
            // done only after all settings are stored.
            SharedEssentials.GetPreferences.Set("StorageVersion", string.Empty, "TellaRenStorage");

            Logger.Info(DEBUG_TAG, "Deleting old-style database.");
            // File.Delete does not throw when the file is already gone; since the marker is
            // already cleared, a failed delete is not retried by a later migration.
            File.Delete(databaseFile);

            Logger.Info(DEBUG_TAG, "Migration Completed!");
        }

        /// <summary>
        /// Holds the values read from the old file; each property starts as an empty string but is
        /// then replaced by whatever the matching query returns.
        /// </summary>
        private class MigrationData
        {
            public string WebServiceURL { get; set; } = string.Empty;
            public string CareApiKey { get; set; } = string.Empty;
            public string AppToken { get; set; } = string.Empty;
            public string DataSecurity { get; set; } = string.Empty;
            public string DeviceId { get; set; } = string.Empty;
            public string CustomerName { get; set; } = string.Empty;
            public string SystemVersion { get; set; } = string.Empty;
            public string LicenseKey { get; set; } = string.Empty;
            public string DeviceName { get; set; } = string.Empty;
            public string PhoneNumber { get; set; } = string.Empty;
            public string Identifier { get; set; } = string.Empty;
            public string CoreToken { get; set; } = string.Empty;
            public string DeviceBluetoothAddress { get; set; } = string.Empty;
            public string SystemLockProtocol { get; set; } = string.Empty;
            public string ApplicationId { get; set; } = string.Empty;
        }

        /// <summary>
        /// Opens the old file with a plain SQLite connection, reads one value per setting key and
        /// closes the connection before returning.
        /// </summary>
        private static MigrationData ReadMigrationDataFromOldEncryptedDatabase(string sourceDatabase)
        {
            MigrationData migrationData = new MigrationData();

            Logger.Info(DEBUG_TAG, "Reading migration data from encrypted database");
            using (SQLiteConnection connection = new SQLiteConnection(sourceDatabase, true))
            {
                // Each query looks up one row by key in a key/value table, passing the key as a
                // bound parameter instead of building the SQL text.
                migrationData.WebServiceURL = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_WebServiceURL");
                migrationData.CareApiKey = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_CareApiKey");
                migrationData.AppToken = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_AppToken");
                migrationData.DataSecurity = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_DataSecurity");
                migrationData.DeviceId = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_DeviceId");
                migrationData.CustomerName = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_CustomerName");
                migrationData.SystemVersion = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_SystemVersion");
                migrationData.LicenseKey = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_LicenseKey");
                migrationData.DeviceName = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_DeviceName");
                migrationData.PhoneNumber = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_PhoneNumber");
                migrationData.Identifier = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_Identifier");
                migrationData.CoreToken = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_CoreToken");
                migrationData.DeviceBluetoothAddress = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_DeviceBluetoothAddress");
                migrationData.SystemLockProtocol = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_SystemLockProtocol");
                migrationData.ApplicationId = connection.ExecuteScalar<string>(@"select value from EncryptedSQLiteCoreSetting where key = ?", "RenritoSystems_ApplicationId");

                // The connection is closed inside the block, so the file is released before
                // DoMigration later deletes it.
                connection.Close();
                connection.Dispose();
            }

            Logger.Info(DEBUG_TAG, "Migration data prepared.");

            // Returned values may be empty or missing for keys that the old file never stored, and
            // they are passed on to the settings manager as they are.
            return migrationData;
        }
    }
}
