using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using DalviDex.AssistedLiving;
using DalviDex.AssistedLiving.PersonalAssistance;
using DalviDex.AssistedLiving.PersonalAssistance.Server;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Settings;
using DalviDex.AssistedLiving.TimeAndAttendance;
using DalviDex.AssistedLiving.TimeAndAttendance.Server;
using DalviDexPI.Tests.SharedCore;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Identification;
using SharedCore.Model;
using SharedCore.ResourcePermissions.Manager;
using SharedCore.Settings;
using SharedCore.Settings.Storage;
using SharedCore.Time;
using Stubs.Server;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xunit;

namespace DalviDexPI.Tests.PersonalAssistance
{
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class PersonalAssistanceCollection
    {
        public const string Name = "PersonalAssistance";
    }

    /// <summary>
    /// A core with the AssistedLiving, TimeAndAttendance and PersonalAssistance managers built as
    /// InitRequest builds them, over a fresh database, registered against the care stand-in
    /// (in-process on 127.0.0.1) through the QR-configuration path, with the cache synced and a
    /// user logged in.
    /// </summary>
    internal sealed class PersonalAssistanceTestCore : global::SharedCore.Core, IPersonalAssistanceSupportedCore, IDisposable
    {
        public const string CoreToken = "personal-assistance-test-token";

        private PersonalAssistanceTestCore() : base(new TestAnalytics(), "1.0.0")
        {
        }

        public AssistedLivingManager AssistedLivingManager { get; private set; }

        public TimeAndAttendanceManager TimeAndAttendance { get; private set; }

        public PersonalAssistanceManager PersonalAssistanceManager { get; private set; }

        public CareBackend Backend { get; private set; }

        public static async Task<PersonalAssistanceTestCore> StartLoggedIn(string username, string password)
        {
            Forms.Init();
            CareBackend backend = CareBackend.Start("http://127.0.0.1:0", Path.Combine(AppContext.BaseDirectory, "PersonalAssistance", "pa-seed.json"));
            PersonalAssistanceTestCore core = new PersonalAssistanceTestCore { InitCompleted = true, Backend = backend };

            DependencyService.RegisterSingleton<IConnectivity>(new OnlineConnectivity());
            DependencyService.RegisterSingleton<INativeTime>(new AutomaticTime());
            DependencyService.RegisterSingleton<IUniqueDeviceIdentifier>(new TestPhone());
            DependencyService.RegisterSingleton<IAssistedLivingApi>(new AssistedLivingApi());
            DependencyService.RegisterSingleton<ITimeAndAttendanceApi>(new TimeAndAttendanceApi());
            DependencyService.RegisterSingleton<IPersonalAssistanceApi>(new PersonalAssistanceApi());

            core.BaseStorage = await TestStorage.Create();
            core.Settings = new SettingsManager(new SettingsStorage(core.BaseStorage));
            await core.Settings.Initialize();
            await core.Settings.UpdateCoreSetting(SharedSettingTypes.CoreToken, CoreToken);

            var permissions = new PermissionManager(core.BaseStorage);
            core.AssistedLivingManager = new AssistedLivingManager(core.BaseStorage, core.Settings, core.ConnectionStatus, core.Analytics,
                DispatchProxy.Create<INativeImplementations, NativeImplementations>(), permissions);
            await core.AssistedLivingManager.Initialize();
            core.TimeAndAttendance = new TimeAndAttendanceManager(core.AssistedLivingManager.Authorization, core.BaseStorage, permissions, core.ConnectionStatus,
                core.Settings, core.AssistedLivingManager.NotificationManager, core.Analytics, core.AssistedLivingManager.Cache);
            await core.TimeAndAttendance.Initialize();
            core.PersonalAssistanceManager = new PersonalAssistanceManager(core.TimeAndAttendance.Cache, core.AssistedLivingManager.Authorization,
                core.BaseStorage, core.Settings, core.ConnectionStatus, permissions);
            await core.PersonalAssistanceManager.Initialize();

            await core.ProcessRequest<QrRegistrationRequest, ApplicationRegistrationResponse>(new QrRegistrationRequest(backend.Url));
            await core.AssistedLivingManager.Cache.SynchronizeCache();
            await core.Run<BasicAuthenticateRequest, AuthenticateResponse>(new BasicAuthenticateRequest { Username = username, Password = password });
            // The module connections read the session token when they are set up.
            core.PersonalAssistanceManager.Server.Setup();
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
                && !string.IsNullOrEmpty(Settings.GetCoreSetting<string>(AssistedLivingSettingTypes.WebServiceURL));
        }

        protected override Task TimerTicked(object args) => Task.CompletedTask;

        public void Dispose()
        {
            Backend.Dispose();
        }

        internal class QrRegistrationRequest : AbstractAssistedLivingRegistrationRequest<PersonalAssistanceTestCore>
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
                Core.TimeAndAttendance.Server.Setup();
                Core.PersonalAssistanceManager.Server.Setup();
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
            public string GetUniqueDeviceIdentifier() => "test-phone-0008";

            public string GetSecondaryDeviceIdentifier() => "00:11:22:33:44:88";
        }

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
