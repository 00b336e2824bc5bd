using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using DalviDex.AssistedLiving;
using DalviDex.AssistedLiving.Communication;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Settings;
using DalviDexPI.Tests.AssistedLiving;
using DalviDexPI.Tests.SharedCore;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Identification;
using SharedCore.ResourcePermissions.Manager;
using SharedCore.Settings;
using SharedCore.Settings.Storage;
using SharedCore.Time;
using Stubs.Server;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace DalviDexPI.Tests.Communication
{
    /// <summary>
    /// A core with the AssistedLiving and Communication managers, built as the app's InitRequest
    /// builds them, over a fresh database and registered against the care stand-in (in-process on
    /// 127.0.0.1) through the QR-configuration path of the registration request.
    /// </summary>
    internal sealed class CommunicationTestCore : global::SharedCore.Core, IAssistedLivingCommunicationSupportedCore, IDisposable
    {
        public const string CoreToken = "communication-test-token";

        private CommunicationTestCore() : base(new TestAnalytics(), "1.0.0")
        {
        }

        public AssistedLivingManager AssistedLivingManager { get; private set; }

        public CommunicationManager CommunicationManager { get; private set; }

        public CareBackend Backend { get; private set; }

        /// <summary>Registered, with the AssistedLiving cache synchronised and "anna" logged in.</summary>
        public static async Task<CommunicationTestCore> StartLoggedIn()
        {
            Forms.Init();
            CareBackend backend = CareBackend.Start("http://127.0.0.1:0", Path.Combine(AppContext.BaseDirectory, "Communication", "communication-seed.json"));
            CommunicationTestCore core = new CommunicationTestCore { InitCompleted = true, Backend = backend };

            DependencyService.RegisterSingleton<IConnectivity>(new OnlineConnectivity());
            DependencyService.RegisterSingleton<INativeTime>(new AutomaticTime());
            DependencyService.RegisterSingleton<IUniqueDeviceIdentifier>(new TestPhone());
            DependencyService.RegisterSingleton<IAssistedLivingApi>(new AssistedLivingApi());

            core.BaseStorage = await TestStorage.Create();
            core.Settings = new SettingsManager(new SettingsStorage(core.BaseStorage));
            await core.Settings.Initialize();
            await core.Settings.UpdateCoreSetting(SharedSettingTypes.CoreToken, CoreToken);

            var permissions = new PermissionManager(core.BaseStorage);
            core.AssistedLivingManager = new AssistedLivingManager(core.BaseStorage, core.Settings, core.ConnectionStatus, core.Analytics,
                DispatchProxy.Create<INativeImplementations, AssistedLivingTestCore.NativeImplementations>(), permissions);
            await core.AssistedLivingManager.Initialize();
            core.CommunicationManager = new CommunicationManager(core.BaseStorage, permissions, core.ConnectionStatus, core.Settings,
                core.AssistedLivingManager.Authorization, core.AssistedLivingManager.Cache);
            await core.CommunicationManager.Init();

            await core.ProcessRequest<QrRegistrationRequest, ApplicationRegistrationResponse>(new QrRegistrationRequest(backend.Url));
            await core.AssistedLivingManager.Cache.SynchronizeCache();
            await core.Run<BasicAuthenticateRequest, AuthenticateResponse>(new BasicAuthenticateRequest { Username = "anna", Password = "1234" });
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
        /// The registration the app runs after scanning a registration QR code; the servers of both
        /// modules are set up again with what it stored.
        /// </summary>
        internal class QrRegistrationRequest : AbstractAssistedLivingRegistrationRequest<CommunicationTestCore>
        {
            public QrRegistrationRequest(string backendUrl) : base(null)
            {
                RegistrationConfiguration = new ScanRegistrationQRCodeResponse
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
                Core.CommunicationManager.CommunicationServerConnector.Setup();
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
            public string GetUniqueDeviceIdentifier() => "test-phone-0006";

            public string GetSecondaryDeviceIdentifier() => "00:11:22:33:44:66";
        }
    }
}
