using System;
using System.IO;
using System.Threading.Tasks;
using SharedCore.Device;
using SharedCore.Storage.BaseSQLite;
using Xamarin.Essentials.Implementation;
using Xunit;

namespace DalviDexPI.Tests.SharedCore
{
    /// <summary>
    /// BaseSQLiteStorage keeps one connection for all its instances, so the tests that use it run
    /// one at a time and apart from the others.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class SQLiteCollection
    {
        public const string Name = "BaseSQLiteStorage";
    }

    /// <summary>
    /// A headless Forms platform, the Essentials stand-ins over a temporary app data folder, and a
    /// fresh database file per storage.
    /// </summary>
    public static class TestStorage
    {
        private static readonly Lazy<string> AppData = new Lazy<string>(() =>
        {
            Xamarin.Forms.Forms.Init();
            var folder = Path.Combine(Path.GetTempPath(), "DalviDexPI.Tests", Guid.NewGuid().ToString("N"));
            FileSystemImplementation.AppDataPath = folder;
            SharedEssentials.RegisterEssentials();
            return folder;
        });

        public static async Task<BaseSQLiteStorage> Create()
        {
            _ = AppData.Value;
            var storage = new BaseSQLiteStorage(null);
            await storage.Initialize(null, Guid.NewGuid().ToString("N") + ".db3");
            return storage;
        }
    }
}
