using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DalviDex.AssistedLiving;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Settings;
using DalviDexPI.Tests.SharedCore;
using SharedCore.Device;
using SharedCore.Identification;
using SharedCore.Logging.Lighthouse;
using SharedCore.Model;
using SharedCore.ResourcePermissions.Manager;
using SharedCore.ResourcePermissions.Model;
using SharedCore.Server.License;
using SharedCore.Settings;
using SharedCore.Settings.Storage;
using SharedCore.Time;
using Stubs.Server;
using Stubs.Server.Data;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xunit;

namespace DalviDexPI.Tests.AssistedLiving
{
    /// <summary>
    /// These tests share the DependencyService, the SQLite connection and the care stand-in's
    /// port range, so they run one after the other.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AssistedLivingCollection
    {
        public const string Name = "AssistedLiving";
    }

    /// <summary>
    /// A core with the AssistedLiving manager over a fresh database, registered against the care
    /// stand-in (started in-process on 127.0.0.1) through the QR-configuration path of the
    /// registration request.
    /// </summary>
    internal class AssistedLivingTestCore : global::SharedCore.Core, IAssistedLivingSupportedCore, IDisposable
    {
        public const string CoreToken = "assisted-living-test-token";

        static AssistedLivingTestCore()
        {
            // The core's constructor asks Forms for the platform.
            Forms.Init();
        }

        protected AssistedLivingTestCore() : base(new PipelineTestCore.TestAnalytics(), "1.0.0")
        {
        }

        public AssistedLivingManager AssistedLivingManager { get; private set; }

        public CareBackend Backend { get; private set; }

        /// <param name="prepareBackend">Changes the stand-in's data before the phone registers.</param>
        /// <param name="core">A core of a module's tests (a subclass), started here.</param>
        /// <param name="moduleSeeds">Seed files of the module's tests, see <see cref="StartBackend"/>.</param>
        public static async Task<AssistedLivingTestCore> StartRegistered(Action<CareData> prepareBackend = null, AssistedLivingTestCore core = null, params string[] moduleSeeds)
        {
            core = await Start(core, moduleSeeds);
            prepareBackend?.Invoke(core.Backend.Data);
            await core.ProcessRequest<RegistrationRequest, ApplicationRegistrationResponse>(new RegistrationRequest(core.Backend.Url));
            return core;
        }

        /// <summary>An initialized core that has not registered yet.</summary>
        public static async Task<AssistedLivingTestCore> Start(AssistedLivingTestCore core = null, params string[] moduleSeeds)
        {
            Forms.Init();
            CareBackend backend = StartBackend(moduleSeeds);
            core ??= new AssistedLivingTestCore();
            core.InitCompleted = true;
            core.Backend = backend;

            RegisterOnlinePhone();
            DependencyService.RegisterSingleton<IAssistedLivingApi>(new AssistedLivingApi());
            DependencyService.Register<ILightHouseConnector, LightHouseConnector>();
            DependencyService.RegisterSingleton<ILicenseApi>(new LicenseApi(backend.Url + Stubs.Server.Routes.LicenseServerRoutes.BasePath));

            core.BaseStorage = await TestStorage.Create();
            core.Settings = new SettingsManager(new SettingsStorage(core.BaseStorage));
            await core.Settings.Initialize();
            await core.Settings.UpdateCoreSetting(SharedSettingTypes.CoreToken, CoreToken);

            core.AssistedLivingManager = new AssistedLivingManager(core.BaseStorage, core.Settings, core.ConnectionStatus, core.Analytics,
                DispatchProxy.Create<INativeImplementations, NativeImplementations>(), new PermissionManager(core.BaseStorage));
            await core.AssistedLivingManager.Initialize();
            return core;
        }

        /// <summary>
        /// The care stand-in (in-process on a free port of 127.0.0.1) seeded with care-seed.json,
        /// each section of the module seed files (paths under the test output) put in its place.
        /// </summary>
        internal static CareBackend StartBackend(params string[] moduleSeeds)
        {
            JsonObject seed = ReadSeed("AssistedLiving/care-seed.json");
            foreach (string moduleSeed in moduleSeeds)
            {
                foreach (var section in ReadSeed(moduleSeed))
                {
                    seed[section.Key] = section.Value.DeepClone();
                }
            }
            // The stand-in reads its seed from a file, once, as it starts.
            string seedFile = Path.GetTempFileName();
            File.WriteAllText(seedFile, seed.ToJsonString());
            CareBackend backend = CareBackend.Start("http://127.0.0.1:0", seedFile);
            File.Delete(seedFile);
            return backend;
        }

        private static JsonObject ReadSeed(string seedFile)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, seedFile))).AsObject();
        }

        /// <summary>Gives the seed's role "Caregiver" the permissions.</summary>
        internal static void GrantCaregivers(CareData data, params ResourcePermission[] permissions)
        {
            foreach (ResourcePermission permission in permissions)
            {
                data.Permissions.Add(new PermissionSeed { Value = permission.Id.ToString() });
                data.RoleTypes.Single(r => r.Name == "Caregiver").Permissions.Add(new PermissionSeed { Value = permission.Id.ToString() });
            }
        }

        /// <summary>What a phone of these tests tells the app: online, automatic time, its ids.</summary>
        internal static void RegisterOnlinePhone()
        {
            DependencyService.RegisterSingleton<IConnectivity>(new OnlineConnectivity());
            DependencyService.RegisterSingleton<INativeTime>(new AutomaticTime());
            DependencyService.RegisterSingleton<IUniqueDeviceIdentifier>(new TestPhone());
        }

        /// <summary>The registration data as a scanned registration QR code gives them.</summary>
        internal static ScanRegistrationQRCodeResponse ScannedConfiguration(string backendUrl)
        {
            return new ScanRegistrationQRCodeResponse
            {
                CustomerName = "Test Care",
                LicenseKey = "TEST-LICENSE-KEY",
                DeviceName = "Test phone",
                DevicePhonenumber = "+46700000000",
                AssistedLivingBackendURL = backendUrl,
                AssistedLivingAPIKey = "test-care-api-key",
            };
        }

        public Task<AuthenticateResponse> Login(string username = "anna", string password = "1234")
        {
            return Run<BasicAuthenticateRequest, AuthenticateResponse>(new BasicAuthenticateRequest { Username = username, Password = password });
        }

        public Task<R> Run<T, R>(T request) where T : global::SharedCore.Request.AbstractRequest<R> where R : global::SharedCore.Response.AbstractResponse
        {
            request.Token = CoreToken;
            return ProcessRequest<T, R>(request);
        }

        public Task ActivateScreenLockInternal() => Task.CompletedTask;

        public Task InactivateScreenLockInternal() => Task.CompletedTask;

        public bool ShouldApplicationLockBeActive() => false;

        /// <summary>Registered as the app core decides it: app token, device id and backend URL stored.</summary>
        public override bool IsCoreRegistered()
        {
            return !string.IsNullOrEmpty(Settings.GetCoreSetting<string>(SharedSettingTypes.AppToken))
                && !string.IsNullOrEmpty(Settings.GetCoreSetting<string>(SharedSettingTypes.DeviceId))
                && !string.IsNullOrEmpty(Settings.GetCoreSetting<string>(AssistedLivingSettingTypes.WebServiceURL));
        }

        protected override Task TimerTicked(object args) => Task.CompletedTask;

        public void Dispose()
        {
            Backend.Dispose();
        }

        /// <summary>
        /// The registration the app runs: with a backend URL as after scanning a registration QR
        /// code, without one through the licence server.
        /// </summary>
        internal class RegistrationRequest : AbstractAssistedLivingRegistrationRequest<AssistedLivingTestCore>
        {
            public RegistrationRequest(string backendUrl) : base(null)
            {
                RegistrationConfiguration = backendUrl == null ? null : ScannedConfiguration(backendUrl);
            }

            protected override Task WaitForTimer() => Task.CompletedTask;

            protected override Task ResetDatabase() => Core.AssistedLivingManager.Cache.ClearAllData();

            protected override Task ReInitializeApp()
            {
                Core.AssistedLivingManager.Server.Setup();
                return Task.CompletedTask;
            }
        }

        private class OnlineConnectivity : IConnectivity
        {
            public NetworkAccess NetworkAccess => NetworkAccess.Internet;

            public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };

            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
        }

        private class AutomaticTime : INativeTime
        {
            public bool IsSystemTimeAutomatic() => true;

            public bool SetSystemTimeAutomatic(bool enabled) => enabled;
        }

        private class TestPhone : IUniqueDeviceIdentifier
        {
            public string GetUniqueDeviceIdentifier() => "test-phone-0001";

            public string GetSecondaryDeviceIdentifier() => "00:11:22:33:44:55";
        }

        /// <summary>The phone's native side: only the operating system is asked for here.</summary>
        public class NativeImplementations : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.ReturnType == typeof(OperatingSystemInformation))
                {
                    return new OperatingSystemInformation();
                }
                return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
            }
        }
    }
}
