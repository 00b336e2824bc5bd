using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using DalviDex.AssistedLiving;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Settings;
using DalviDexPI.Tests.SharedCore;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Identification;
using SharedCore.Logging.Lighthouse;
using SharedCore.Model;
using SharedCore.ResourcePermissions.Manager;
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

        protected AssistedLivingTestCore() : base(new TestAnalytics(), "1.0.0")
        {
        }

        public AssistedLivingManager AssistedLivingManager { get; private set; }

        public CareBackend Backend { get; private set; }

        /// <param name="prepareBackend">Changes the stand-in's data before the phone registers.</param>
        /// <param name="core">A core of a module's tests (a subclass), started here.</param>
        public static async Task<AssistedLivingTestCore> StartRegistered(Action<CareData> prepareBackend = null, AssistedLivingTestCore core = null)
        {
            core = await Start(core);
            prepareBackend?.Invoke(core.Backend.Data);
            await core.ProcessRequest<RegistrationRequest, ApplicationRegistrationResponse>(new RegistrationRequest(core.Backend.Url));
            return core;
        }

        /// <summary>An initialized core that has not registered yet.</summary>
        public static async Task<AssistedLivingTestCore> Start(AssistedLivingTestCore core = null)
        {
            Forms.Init();
            CareBackend backend = CareBackend.Start("http://127.0.0.1:0", Path.Combine(AppContext.BaseDirectory, "AssistedLiving", "care-seed.json"));
            core ??= new AssistedLivingTestCore();
            core.InitCompleted = true;
            core.Backend = backend;

            DependencyService.RegisterSingleton<IConnectivity>(new OnlineConnectivity());
            DependencyService.RegisterSingleton<INativeTime>(new AutomaticTime());
            DependencyService.RegisterSingleton<IUniqueDeviceIdentifier>(new TestPhone());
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
                RegistrationConfiguration = backendUrl == null ? null : new ScanRegistrationQRCodeResponse
                {
                    CustomerName = "Test Care",
                    LicenseKey = "TEST-LICENSE-KEY",
                    DeviceName = "Test phone",
                    DevicePhonenumber = "+46700000000",
                    AssistedLivingBackendURL = backendUrl,
                    AssistedLivingAPIKey = "test-care-api-key",
                };
            }

            protected override Task WaitForTimer() => Task.CompletedTask;

            protected override Task ResetDatabase() => Core.AssistedLivingManager.Cache.ClearAllData();

            protected override Task ReInitializeApp()
            {
                Core.AssistedLivingManager.Server.Setup();
                return Task.CompletedTask;
            }
        }

        private class TestAnalytics : AbstractAppCenterAnalytics
        {
            public override string AppVersion => "1.0.0";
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
