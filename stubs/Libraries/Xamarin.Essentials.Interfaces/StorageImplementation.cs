// Stands in for the Xamarin.Essentials.Implementation classes of the Xamarin.Essentials.Interfaces
// package (not served) for files and settings: the app data folder, preferences and secure storage
// kept in files under it. The served Xamarin.Essentials statics throw on net10.0, so nothing here
// forwards to them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class FileSystemImplementation : IFileSystem
    {
        public const string AppDataEnvironmentVariable = "DALVIDEX_APP_DATA";

        /// <summary>
        /// The app data folder of this process: this path when set, else the folder named by the
        /// DALVIDEX_APP_DATA environment variable, else DalviDexPI under the user's local app data.
        /// </summary>
        public static string AppDataPath { get; set; }

        internal static string ResolveAppDataDirectory()
        {
            var path = AppDataPath;

            if (string.IsNullOrEmpty(path))
            {
                path = Environment.GetEnvironmentVariable(AppDataEnvironmentVariable);
            }

            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "DalviDexPI");
            }

            Directory.CreateDirectory(path);
            return path;
        }

        public string AppDataDirectory => ResolveAppDataDirectory();
    }

    /// <summary>
    /// A string dictionary saved as JSON in one file; every read and write goes to the file.
    /// </summary>
    internal class JsonFileStore
    {
        private static readonly object FileLock = new object();

        private readonly Func<string> fileName;

        public JsonFileStore(Func<string> fileName)
        {
            this.fileName = fileName;
        }

        public string Get(string key)
        {
            lock (FileLock)
            {
                return Load().TryGetValue(key, out var value) ? value : null;
            }
        }

        public void Set(string key, string value)
        {
            lock (FileLock)
            {
                var values = Load();

                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }

                var file = fileName();
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                var tempFile = file + ".tmp";
                File.WriteAllText(tempFile, JsonSerializer.Serialize(values));

                if (!OperatingSystem.IsWindows())
                {
                    File.SetUnixFileMode(tempFile, UnixFileMode.UserRead | UnixFileMode.UserWrite);
                }

                File.Move(tempFile, file, true);
            }
        }

        private Dictionary<string, string> Load()
        {
            var file = fileName();

            if (!File.Exists(file))
            {
                return new Dictionary<string, string>();
            }

            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// One JSON file per shared name in the app data folder, like the per-name preference files
    /// of Android.
    /// </summary>
    public class PreferencesImplementation : IPreferences
    {
        private const string DefaultSharedName = "xamarin.essentials";

        private static JsonFileStore Store(string sharedName)
        {
            var name = string.IsNullOrEmpty(sharedName) ? DefaultSharedName : sharedName;
            return new JsonFileStore(() => Path.Combine(FileSystemImplementation.ResolveAppDataDirectory(), "preferences", name + ".json"));
        }

        public string Get(string key, string defaultValue, string sharedName)
        {
            return Store(sharedName).Get(key) ?? defaultValue;
        }

        public void Set(string key, string value, string sharedName)
        {
            Store(sharedName).Set(key, value);
        }
    }

    /// <summary>
    /// Secure storage in one file of the app data folder that only the user may read (no key
    /// store on this machine).
    /// </summary>
    public class SecureStorageImplementation : ISecureStorage
    {
        private static readonly JsonFileStore Store = new JsonFileStore(() => Path.Combine(FileSystemImplementation.ResolveAppDataDirectory(), "securestorage.json"));

        public Task<string> GetAsync(string key)
        {
            return Task.FromResult(Store.Get(key));
        }

        public Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            Store.Set(key, value);
            return Task.CompletedTask;
        }
    }
}
