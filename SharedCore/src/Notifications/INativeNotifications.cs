/*
 * Platform notification layer. It holds the device token, registers for native notifications,
 * shows local notifications now or at a given time, and removes them by numeric id or all at once.
 * ScheduledNotificationAlarmTriggered, with a method of the same name, passes on alarms for
 * scheduled notifications.
 */
using System;
using System.Threading.Tasks;

namespace SharedCore.Notifications
{
    public delegate void ScheduledNotificationAlarmDelegate(LocalNotification localNotification);

    public interface INativeNotifications
    {
        string DeviceToken { get; set; }

        void Init();

        Task RegisterForNativeNotifications();

        bool IsRegisteredForNotifications { get; }

        void DisplayLocalNotifocation(LocalNotification localNotification);

        void DisplayLocalNotifocation(LocalNotification localNotification, DateTime displayWhen);

        bool RemoveNotification(int id);

        void RemoveAllNotfications();

        event ScheduledNotificationAlarmDelegate ScheduledNotificationAlarmTriggered;

        void OnScheduledNotificationAlarmTriggered(LocalNotification localNotification);
    }
}
