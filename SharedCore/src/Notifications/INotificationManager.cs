/*
 * Defines the content types a notification can carry, and the app-level manager that registers for
 * notifications. The manager shows local notifications built from a title, message, content type
 * and optional data and identifier, either now or at a set time, and returns a string.
 */
using System;
using System.Threading.Tasks;

namespace SharedCore.Notifications
{
    /// <summary>
    /// Values are assigned explicitly, so reordering or inserting members does not change existing
    /// values.
    /// </summary>
    public enum NotificationContentType
    {
        PlannedWorkShiftUpdated = 0,
        PlannedWorkShiftDeleted = 1,

        ClientMessageUpdated = 2,
        ClientMessageRemoved = 3,

        LockBatteryStatusChanged = 4,

        ResourceMessageCreated = 5,
        ResourceMessageUpdated = 6,

        IN_APP_URI = 7,

        Unknown = 65_000
    }

    public interface INotificationManager
    {
        event EventHandler<LocalNotification> OnScheduledNotificationAlarmTriggered;

        string DeviceToken { get; }

        string DisplayLocalNotification(string title, string message, NotificationContentType contentType, string notificationData = null,
            string notificationIdentifier = null);

        string DisplayLocalNotification(string title, string message, NotificationContentType contentType,
            DateTime displayWhen, string notificationData = null, string notificationIdentifier = null);

        Task RegisterForNotification();

        void RemoveNotification(string notificationId);
    }
}
