using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using DalviDex.AssistedLiving;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.DigitalKey.Server;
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
using SharedCore.Notifications;
using SharedCore.ResourcePermissions.Manager;
using SharedCore.Settings;
using SharedCore.Settings.Storage;
using SharedCore.Time;
using Stubs.Server;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xunit;

namespace DalviDexPI.Tests.TimeAndAttendance
{
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class TimeAndAttendanceCollection
    {
        public const string Name = "TimeAndAttendance";
    }

    /// <summary>
    /// A core with the AssistedLiving, DigitalKey and TimeAndAttendance managers over a fresh
    /// database, registered against the care stand-in (in-process on 127.0.0.1) through the
    /// QR-configuration path of the registration request, as InitRequest builds them.
    /// </summary>
    internal sealed class TimeAndAttendanceTestCore : global::SharedCore.Core, ITimeAndAttendanceSupportedCore, IDisposable
    {
        public const string CoreToken = "time-and-attendance-test-token";

        private TimeAndAttendanceTestCore() : base(new TestAnalytics(), "1.0.0")
        {
        }

        public AssistedLivingManager AssistedLivingManager { get; private set; }

        public DigitalKeyManager DigitalKeyManager { get; private set; }

        public TimeAndAttendanceManager TimeAndAttendance { get; private set; }

        public CareBackend Backend { get; private set; }

        public RecordingNotifications Notifications { get; } = new RecordingNotifications();

        public static async Task<TimeAndAttendanceTestCore> StartLoggedIn()
        {
            Forms.Init();
            CareBackend backend = CareBackend.Start("http://127.0.0.1:0", Path.Combine(AppContext.BaseDirectory, "TimeAndAttendance", "ta-seed.json"));
            TimeAndAttendanceTestCore core = new TimeAndAttendanceTestCore { InitCompleted = true, Backend = backend };

            DependencyService.RegisterSingleton<IConnectivity>(new OnlineConnectivity());
            DependencyService.RegisterSingleton<INativeTime>(new AutomaticTime());
            DependencyService.RegisterSingleton<IUniqueDeviceIdentifier>(new TestPhone());
            DependencyService.RegisterSingleton<IAssistedLivingApi>(new AssistedLivingApi());
            DependencyService.RegisterSingleton<IDigitalKeyApi>(new DigitalKeyApi());
            DependencyService.RegisterSingleton<ITimeAndAttendanceApi>(new TimeAndAttendanceApi());

            core.BaseStorage = await TestStorage.Create();
            core.Settings = new SettingsManager(new SettingsStorage(core.BaseStorage));
            await core.Settings.Initialize();
            await core.Settings.UpdateCoreSetting(SharedSettingTypes.CoreToken, CoreToken);

            var native = DispatchProxy.Create<INativeImplementations, NativeImplementations>();
            var permissions = new PermissionManager(core.BaseStorage);
            core.AssistedLivingManager = new AssistedLivingManager(core.BaseStorage, core.Settings, core.ConnectionStatus, core.Analytics, native, permissions);
            await core.AssistedLivingManager.Initialize();
            core.DigitalKeyManager = new DigitalKeyManager(core.AssistedLivingManager.Authorization, core.BaseStorage, core.Settings, core.ConnectionStatus,
                core.Notifications, core.Analytics, native, permissions, core.AssistedLivingManager.Cache);
            core.TimeAndAttendance = new TimeAndAttendanceManager(core.AssistedLivingManager.Authorization, core.BaseStorage, permissions, core.ConnectionStatus,
                core.Settings, core.Notifications, core.Analytics, core.AssistedLivingManager.Cache);
            await core.TimeAndAttendance.Initialize();

            await core.ProcessRequest<QrRegistrationRequest, ApplicationRegistrationResponse>(new QrRegistrationRequest(backend.Url));
            await core.Run<BasicAuthenticateRequest, AuthenticateResponse>(new BasicAuthenticateRequest { Username = "anna", Password = "1234" });
            core.TimeAndAttendance.Server.Setup();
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

        internal class QrRegistrationRequest : AbstractAssistedLivingRegistrationRequest<TimeAndAttendanceTestCore>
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
                return Task.CompletedTask;
            }
        }

        /// <summary>Keeps the local notifications the app shows or schedules, and removes them on request.</summary>
        internal class RecordingNotifications : INotificationManager
        {
            public List<(string Id, string Title, DateTime? DisplayWhen)> Shown { get; } = new List<(string, string, DateTime?)>();

            public event EventHandler<LocalNotification> OnScheduledNotificationAlarmTriggered { add { } remove { } }

            public string DeviceToken => string.Empty;

            public string DisplayLocalNotification(string title, string message, NotificationContentType contentType, string notificationData = null, string notificationIdentifier = null)
            {
                return Show(title, null);
            }

            public string DisplayLocalNotification(string title, string message, NotificationContentType contentType, DateTime displayWhen, string notificationData = null, string notificationIdentifier = null)
            {
                return Show(title, displayWhen);
            }

            private string Show(string title, DateTime? displayWhen)
            {
                string id = Guid.NewGuid().ToString("N");
                Shown.Add((id, title, displayWhen));
                return id;
            }

            public Task RegisterForNotification() => Task.CompletedTask;

            public void RemoveNotification(string notificationId)
            {
                Shown.RemoveAll(n => n.Id == notificationId);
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
            public string GetUniqueDeviceIdentifier() => "test-phone-0009";

            public string GetSecondaryDeviceIdentifier() => "00:11:22:33:44:99";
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
