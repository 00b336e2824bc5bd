/*
 * Shows local notifications now or at a set time, removes them by id, and registers the phone's
 * push token with the care backend. Each notification gets its id from CreateNotification, which
 * the display methods return as a string and RemoveNotification parses back. If no platform
 * implementation is registered, display and remove do nothing but display still returns an id, and
 * RegisterForNotification returns early. The platform's alarm event is passed on as
 * OnScheduledNotificationAlarmTriggered, but only after the implementation has first been looked
 * up.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Server;
using SharedCore.Logging;
using SharedCore.Notifications;
using SharedCore.Settings;
using Xamarin.Forms;

namespace DalviDex.AssistedLiving.Notifications
{
    /// <summary>
    /// Shows local notifications through the platform's INativeNotifications and registers the
    /// phone's push token with the care backend. The platform implementation is taken from the
    /// DependencyService on first use.
    /// </summary>
    public class NotificationManager : INotificationManager
    {
        private const string DEBUG_TAG = "NotificationManager";

        private readonly ServerConnection server;
        private INativeNotifications nativeNotifications;
        /// <summary>
        /// Keeps the low 16 bits of TickCount, so the counter starts between 0 and 65535; for
        /// example 0x12345678 gives 0x5678 = 22136, making 22137 the first generated id.
        /// </summary>
        private int lastNotificationId = Environment.TickCount & 0xFFFF;

        /// <summary>
        /// Subscribers added before the first lookup still get alarms, because the forwarding
        /// handler reads this event only when an alarm fires.
        /// </summary>
        public event EventHandler<LocalNotification> OnScheduledNotificationAlarmTriggered;

        public NotificationManager(ISettingsManager settings, ServerConnection server)
        {
            this.server = server;
        }

        public string DeviceToken => NativeNotifications?.DeviceToken ?? string.Empty;

        private INativeNotifications NativeNotifications
        {
            get
            {
                // While nothing is registered, the lookup and the warning are repeated on every
                // access.
                if (nativeNotifications == null)
                {
                    nativeNotifications = DependencyService.Get<INativeNotifications>();
                    if (nativeNotifications != null)
                    {
                        // Subscribes only on the successful lookup, which sets the field, so the
                        // handler is attached once.
                        nativeNotifications.ScheduledNotificationAlarmTriggered += notification => OnScheduledNotificationAlarmTriggered?.Invoke(this, notification);
                    }
                    else
                    {
                        Logger.Warn(DEBUG_TAG, "No native notifications are registered");
                    }
                }
                return nativeNotifications;
            }
        }

        public string DisplayLocalNotification(string title, string message, NotificationContentType contentType, string notificationData = null, string notificationIdentifier = null)
        {
            LocalNotification notification = CreateNotification(title, message, contentType, notificationData, notificationIdentifier);
            NativeNotifications?.DisplayLocalNotifocation(notification);
            // The id comes back even when no platform implementation displayed anything.
            return notification.Id.ToString();
        }

        public string DisplayLocalNotification(string title, string message, NotificationContentType contentType, DateTime displayWhen, string notificationData = null, string notificationIdentifier = null)
        {
            LocalNotification notification = CreateNotification(title, message, contentType, notificationData, notificationIdentifier);
            NativeNotifications?.DisplayLocalNotifocation(notification, displayWhen);
            return notification.Id.ToString();
        }

        /// <summary>
        /// Asks the platform for a push token and sends it to the care backend; without a token
        /// nothing is sent.
        /// </summary>
        public async Task RegisterForNotification()
        {
            if (NativeNotifications == null)
            {
                return;
            }

            // The token is only read after this call, since the platform supplies it through
            // registration.
            await NativeNotifications.RegisterForNativeNotifications();

            if (string.IsNullOrWhiteSpace(DeviceToken))
            {
                Logger.Warn(DEBUG_TAG, "No push token from the platform, not registering for notifications");
                return;
            }

            bool registered = await server.RegisterForNotifications(DeviceToken);
            // The outcome is only logged and not returned to the caller.
            Logger.Info(DEBUG_TAG, $"Push registration with the care backend: {(registered ? "done" : "failed")}");
        }

        public void RemoveNotification(string notificationId)
        {
            // Ids that don't parse as integers, such as null, are ignored.
            if (int.TryParse(notificationId, out int id))
            {
                NativeNotifications?.RemoveNotification(id);
            }
        }

        /// <summary>
        /// Identifier "42" gives id 42 and leaves the counter alone; null or "abc" takes
        /// Interlocked.Increment, so concurrent calls get distinct ids.
        /// </summary>
        private LocalNotification CreateNotification(string title, string message, NotificationContentType contentType, string notificationData, string notificationIdentifier)
        {
            // A given identifier is reused so that the notification replaces the earlier one.
            int id = int.TryParse(notificationIdentifier, out int givenId) ? givenId : Interlocked.Increment(ref lastNotificationId);

            return new LocalNotification
            {
                Id = id,
                Title = title,
                Message = message,
                ContentType = contentType,
                Data = notificationData,
            };
        }
    }
}
