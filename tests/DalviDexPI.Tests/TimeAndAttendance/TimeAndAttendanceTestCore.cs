using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.TimeAndAttendance;
using DalviDex.AssistedLiving.TimeAndAttendance.ResourcePermissions;
using DalviDex.AssistedLiving.TimeAndAttendance.Server;
using DalviDexPI.Tests.AssistedLiving;
using DalviDexPI.Tests.DigitalKey;
using SharedCore.Device;
using SharedCore.Notifications;
using Xamarin.Forms;

namespace DalviDexPI.Tests.TimeAndAttendance
{
    /// <summary>
    /// The AssistedLiving test core with the DigitalKey and TimeAndAttendance managers, made and
    /// initialized as TellaRen's InitRequest does, against the care stand-in whose seed gets the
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
            DependencyService.RegisterSingleton<ITimeAndAttendanceApi>(new TimeAndAttendanceApi());
            INativeImplementations phone = DigitalKeyTestCore.RegisterBluetoothPhone();

            TimeAndAttendanceTestCore core = new TimeAndAttendanceTestCore();
            await StartRegistered(data => GrantCaregivers(data, TimeAndAttendancePermissionType.TimeAndAttendance, TimeAndAttendancePermissionType.PlannedTimeAndAttendance),
                core, "TimeAndAttendance/ta-seed.json", DigitalKeyTestCore.LockSeed);

            var assistedLiving = core.AssistedLivingManager;
            core.DigitalKeyManager = await DigitalKeyTestCore.NewDigitalKeyManager(core, phone);
            core.TimeAndAttendance = new TimeAndAttendanceManager(assistedLiving.Authorization, core.BaseStorage, assistedLiving.Permissions, core.ConnectionStatus,
                core.Settings, core.Notifications, core.Analytics, assistedLiving.Cache);
            await core.TimeAndAttendance.Initialize();

            await core.Login();
            return core;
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
