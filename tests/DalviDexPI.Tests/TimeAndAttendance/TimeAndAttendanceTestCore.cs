using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.DigitalKey.Server;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.TimeAndAttendance;
using DalviDex.AssistedLiving.TimeAndAttendance.ResourcePermissions;
using DalviDex.AssistedLiving.TimeAndAttendance.Server;
using DalviDexPI.Tests.AssistedLiving;
using DalviDexPI.Tests.DigitalKey;
using SharedCore.Device;
using SharedCore.Notifications;
using Stubs.Server.Data;
using Xamarin.Essentials;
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
    /// The AssistedLiving test core with the DigitalKey and TimeAndAttendance managers, made and
    /// initialized as 011's InitRequest does, against the care stand-in whose seed gets the
    /// sections of ta-seed.json, the lock sections of the DigitalKey tests' lock-seed.json and the
    /// time and attendance permissions for caregivers; "anna" (organisation 1) is logged in on a
    /// phone with Bluetooth on. Local notifications are recorded.
    /// </summary>
    internal sealed class TimeAndAttendanceTestCore : AssistedLivingTestCore, ITimeAndAttendanceSupportedCore
    {
        public DigitalKeyManager DigitalKeyManager { get; private set; }

        public TimeAndAttendanceManager TimeAndAttendance { get; private set; }

        public RecordingNotifications Notifications { get; } = new RecordingNotifications();

        public static async Task<TimeAndAttendanceTestCore> StartLoggedIn()
        {
            Forms.Init();
            DependencyService.RegisterSingleton<IDigitalKeyApi>(new DigitalKeyApi());
            DependencyService.RegisterSingleton<ITimeAndAttendanceApi>(new TimeAndAttendanceApi());
            INativeImplementations phone = DispatchProxy.Create<INativeImplementations, DigitalKeyTestCore.BluetoothPhone>();
            DependencyService.RegisterSingleton(phone);
            DependencyService.RegisterSingleton<IBluetoothPermission>(new GrantedBluetoothPermission());

            TimeAndAttendanceTestCore core = new TimeAndAttendanceTestCore();
            await StartRegistered(data =>
            {
                foreach (string seed in new[] { Path.Combine("TimeAndAttendance", "ta-seed.json"), Path.Combine("DigitalKey", "lock-seed.json") })
                {
                    foreach (var section in JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, seed))).AsObject())
                    {
                        data.Seed[section.Key] = section.Value.DeepClone();
                    }
                }
                foreach (var permission in new[] { TimeAndAttendancePermissionType.TimeAndAttendance, TimeAndAttendancePermissionType.PlannedTimeAndAttendance })
                {
                    data.Permissions.Add(new PermissionSeed { Value = permission.Id.ToString() });
                    data.RoleTypes.Single(r => r.Name == "Caregiver").Permissions.Add(new PermissionSeed { Value = permission.Id.ToString() });
                }
            }, core);

            var assistedLiving = core.AssistedLivingManager;
            core.DigitalKeyManager = new DigitalKeyManager(assistedLiving.Authorization, core.BaseStorage, core.Settings, core.ConnectionStatus,
                assistedLiving.NotificationManager, core.Analytics, phone, assistedLiving.Permissions, assistedLiving.Cache);
            await core.DigitalKeyManager.Initialize();
            core.TimeAndAttendance = new TimeAndAttendanceManager(assistedLiving.Authorization, core.BaseStorage, assistedLiving.Permissions, core.ConnectionStatus,
                core.Settings, core.Notifications, core.Analytics, assistedLiving.Cache);
            await core.TimeAndAttendance.Initialize();

            await core.Run<BasicAuthenticateRequest, AuthenticateResponse>(new BasicAuthenticateRequest { Username = "anna", Password = "1234" });
            return core;
        }

        private class GrantedBluetoothPermission : IBluetoothPermission
        {
            public Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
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
    }
}
