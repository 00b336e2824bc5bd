/*
 * Tests SettingsManager over SettingsStorage on a fresh SQLite database. It covers registering
 * core and resource setting types, reading defaults, writing values of several types, the change
 * events, reloading from storage, clearing with preserved settings, and values per resource.
 * CreateSettings builds and initializes a manager and also returns its storage, so a test can open
 * a second manager on the same data or read stored rows directly.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Settings;
using SharedCore.Settings.Model;
using SharedCore.Settings.Storage;
using Xunit;

namespace DalviDexPI.Tests.SharedCore
{
    /// <summary>
    /// Core setting types for the tests, found by CoreSettingType.GetAll through these static
    /// fields; the arguments are key, name, default value and value type.
    /// </summary>
    public class TestSettingTypes : CoreSettingType
    {
        public TestSettingTypes(string settingKey, string name, object defaultValue, Type type) : base(settingKey, name, defaultValue, type) { }

        public static TestSettingTypes Delay = new TestSettingTypes("Test_Delay", "Delay", TimeSpan.FromMinutes(5), typeof(TimeSpan));
        public static TestSettingTypes SyncedAt = new TestSettingTypes("Test_SyncedAt", "SyncedAt", DateTime.MinValue.ToUniversalTime(), typeof(DateTime));
    }

    public class TestResourceSettingTypes : ResourceSettingType
    {
        public TestResourceSettingTypes(string settingKey, string name, object defaultValue, Type type) : base(settingKey, name, defaultValue, type) { }

        /// <summary>
        /// The default of 12 is what a resource without a stored value reads.
        /// </summary>
        public static TestResourceSettingTypes FontSize = new TestResourceSettingTypes("Test_FontSize", "FontSize", 12, typeof(int));
    }

    [Collection(SQLiteCollection.Name)]
    public class SettingsTests
    {
        private static async Task<(SettingsManager, SettingsStorage)> CreateSettings()
        {
            var storage = new SettingsStorage(await TestStorage.Create());
            var settings = new SettingsManager(storage);
            await settings.Initialize();
            return (settings, storage);
        }

        [Fact]
        public async Task CoreSettingsAreStoredReadBackAndReportChanges()
        {
            var (settings, storage) = await CreateSettings();
            foreach (var type in CoreSettingType.GetAll<TestSettingTypes>())
            {
                await settings.RegisterCoreSetting(type);
            }

            // Shared settings can be read after Initialize alone, without RegisterCoreSetting, and
            // the log level starts as Info.
            Assert.Equal("Info", settings.GetCoreSetting<string>(SharedSettingTypes.LogLevel));
            Assert.Equal(TimeSpan.FromMinutes(5), settings.GetCoreSetting<TimeSpan>(TestSettingTypes.Delay));

            var changed = new List<CoreSettingType>();
            // Handlers return a Task; these complete at once and only record the order of changes.
            settings.CoreSettingChanged += type => { changed.Add(type); return Task.CompletedTask; };

            await settings.UpdateCoreSetting(SharedSettingTypes.CustomerName, "Catwalk Care");
            // Writing the same value again raises no event, so CustomerName appears only once in
            // the list below.
            await settings.UpdateCoreSetting(SharedSettingTypes.CustomerName, "Catwalk Care");
            // Besides strings, the updates cover an enum, a TimeSpan and a DateTime, each of which
            // must read back as its own type.
            await settings.UpdateCoreSetting(SharedSettingTypes.PasswordCharactersType, PasswordCharacters.Alphanumeric);
            await settings.UpdateCoreSetting(TestSettingTypes.Delay, TimeSpan.FromSeconds(90));
            await settings.UpdateCoreSetting(TestSettingTypes.SyncedAt, new DateTime(2024, 3, 1, 8, 30, 0, DateTimeKind.Utc));

            // The events come in the order of the updates, without the repeated write.
            Assert.Equal(new CoreSettingType[] { SharedSettingTypes.CustomerName, SharedSettingTypes.PasswordCharactersType, TestSettingTypes.Delay, TestSettingTypes.SyncedAt }, changed);

            // A second manager over the same storage must register the test types again before
            // reading them, while the shared types are available after Initialize.
            var reloaded = new SettingsManager(storage);
            await reloaded.Initialize();
            await reloaded.RegisterCoreSetting(TestSettingTypes.Delay);
            await reloaded.RegisterCoreSetting(TestSettingTypes.SyncedAt);

            Assert.Equal("Catwalk Care", reloaded.GetCoreSetting<string>(SharedSettingTypes.CustomerName));
            Assert.Equal(PasswordCharacters.Alphanumeric, reloaded.GetCoreSetting<PasswordCharacters>(SharedSettingTypes.PasswordCharactersType));
            Assert.Equal(TimeSpan.FromSeconds(90), reloaded.GetCoreSetting<TimeSpan>(TestSettingTypes.Delay));
            // The read value is converted to UTC before comparing, so the test does not depend on
            // the DateTimeKind it is read back with.
            Assert.Equal(new DateTime(2024, 3, 1, 8, 30, 0, DateTimeKind.Utc), reloaded.GetCoreSetting<DateTime>(TestSettingTypes.SyncedAt).ToUniversalTime());
        }

        [Fact]
        public async Task UnregisteredSettingCannotBeRead()
        {
            var (settings, _) = await CreateSettings();

            // Reading a type that was never registered throws InitNotCompleted instead of
            // returning the type's default.
            var ex = Assert.Throws<SharedCoreException>(() => settings.GetCoreSetting<TimeSpan>(TestSettingTypes.Delay));
            Assert.Equal(SharedCoreErrorCode.InitNotCompleted, ex.GetEnumErrorCode());
        }

        [Fact]
        public async Task ClearSettingsKeepsOnlyPreservedValues()
        {
            var (settings, storage) = await CreateSettings();
            await settings.UpdateCoreSetting(SharedSettingTypes.DeviceId, "42");
            await settings.UpdateCoreSetting(SharedSettingTypes.CustomerName, "Team Garvibex");

            // Clears every setting except DeviceId and reports success.
            Assert.True(await settings.ClearSettings(new List<CoreSettingType> { SharedSettingTypes.DeviceId }));

            Assert.Equal("42", settings.GetCoreSetting<string>(SharedSettingTypes.DeviceId));
            // The cleared setting reads as an empty string from the manager, while its row is gone
            // from storage, as the next assertions show.
            Assert.Equal(string.Empty, settings.GetCoreSetting<string>(SharedSettingTypes.CustomerName));
            Assert.Equal("42", (await storage.GetCoreSetting(SharedSettingTypes.DeviceId.SettingKey)).Value);
            Assert.Null(await storage.GetCoreSetting(SharedSettingTypes.CustomerName.SettingKey));
        }

        [Fact]
        public async Task ResourceSettingsBelongToTheirResource()
        {
            var (settings, _) = await CreateSettings();
            await settings.RegisteResourceSetting(TestResourceSettingTypes.FontSize);
            // Loading makes resource-1 the resource whose values GetResourceSetting returns.
            await settings.LoadResourceSettings("resource-1");

            var changed = new List<ResourceSettingType>();
            settings.ResourceSettingChanged += type => { changed.Add(type); return Task.CompletedTask; };

            await settings.UpdateResourceSetting(TestResourceSettingTypes.FontSize, 16, "resource-1");
            // The value for resource-2 is stored, but it neither changes the loaded value nor
            // raises an event, so only one change is recorded.
            await settings.UpdateResourceSetting(TestResourceSettingTypes.FontSize, 20, "resource-2");

            Assert.Equal(16, settings.GetResourceSetting<int>(TestResourceSettingTypes.FontSize));
            Assert.Single(changed);

            await settings.LoadResourceSettings("resource-2");
            Assert.Equal(20, settings.GetResourceSetting<int>(TestResourceSettingTypes.FontSize));

            await settings.LoadResourceSettings("resource-3");
            // resource-3 has no stored value, so it reads the registered default of 12.
            Assert.Equal(12, settings.GetResourceSetting<int>(TestResourceSettingTypes.FontSize));
        }
    }
}
