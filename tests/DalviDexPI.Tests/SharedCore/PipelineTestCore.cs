using System.Threading.Tasks;
using SharedCore.Analytics;
using SharedCore.Settings;
using SharedCore.Settings.Storage;
using SharedCore.Storage.BaseSQLite;
using Xamarin.Forms;
using Xunit;

namespace DalviDexPI.Tests.SharedCore
{
    /// <summary>
    /// The tests of this collection change the services of DependencyService, so they run one
    /// after the other.
    /// </summary>
    [CollectionDefinition("SharedCore services", DisableParallelization = true)]
    public class SharedCoreServicesCollection
    {
    }

    /// <summary>
    /// The smallest core: no timer work, and registered when the test says so.
    /// </summary>
    internal class PipelineTestCore : global::SharedCore.Core
    {
        static PipelineTestCore()
        {
            Forms.Init();
        }

        internal PipelineTestCore() : base(new TestAnalytics(), "1.0.0")
        {
        }

        public bool Registered { get; set; }

        protected override Task TimerTicked(object args)
        {
            return Task.CompletedTask;
        }

        public override bool IsCoreRegistered()
        {
            return Registered;
        }

        /// <summary>
        /// An initialized core whose settings (in an in-memory database) hold the core token.
        /// </summary>
        internal static async Task<PipelineTestCore> CreateInitialized(string coreToken)
        {
            PipelineTestCore core = new PipelineTestCore { InitCompleted = true };
            BaseSQLiteStorage storage = new BaseSQLiteStorage(core.Analytics);
            await storage.Initialize(core.Analytics, string.Empty, false);
            core.BaseStorage = storage;
            core.Settings = new SettingsManager(new SettingsStorage(storage));
            await core.Settings.Initialize();
            await core.Settings.UpdateCoreSetting(SharedSettingTypes.CoreToken, coreToken);
            return core;
        }

        internal class TestAnalytics : AbstractAppCenterAnalytics
        {
            public override string AppVersion => "1.0.0";
        }
    }
}
