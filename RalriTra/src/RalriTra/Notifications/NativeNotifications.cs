using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using AndroidX.Core.App;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Notifications;
using Timer = System.Threading.Timer;

namespace RalriTra.Notifications
{
    /// <summary>
    /// Local notifications on the phone's notification manager, and the push device token that
    /// Firebase hands the app's messaging service (which sets DeviceToken).
    /// </summary>
    public class NativeNotifications : INativeNotifications
    {
        private const string DEBUG_TAG = "NativeNotifications";

        private const string CHANNEL_ID = "DALVIDEX_LOCAL_NOTIFICATIONS";
        private const string CHANNEL_NAME = "Notifications";

        /// <summary>
        /// The notifications waiting for their time, by id.
        /// </summary>
        private readonly Dictionary<int, Timer> scheduled = new Dictionary<int, Timer>();

        public event ScheduledNotificationAlarmDelegate ScheduledNotificationAlarmTriggered;

        public string DeviceToken { get; set; }

        public bool IsRegisteredForNotifications => !string.IsNullOrEmpty(DeviceToken);

        private static NotificationManager Manager => (NotificationManager)Application.Context.GetSystemService(Android.Content.Context.NotificationService);

        public void Init()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                Manager.CreateNotificationChannel(new NotificationChannel(CHANNEL_ID, CHANNEL_NAME, NotificationImportance.Default));
            }
        }

        /// <summary>
        /// Android needs no consent for notifications here; the token comes from Firebase through
        /// the messaging service, and may come after this call.
        /// </summary>
        public Task RegisterForNativeNotifications()
        {
            Init();
            Logger.Debug(DEBUG_TAG, $"Registered for notifications, device token: {DeviceToken.GetValue().MaskWithStars()}");
            return Task.CompletedTask;
        }

        public void DisplayLocalNotifocation(LocalNotification localNotification)
        {
            Init();
            var notification = new NotificationCompat.Builder(Application.Context, CHANNEL_ID)
                .SetContentTitle(localNotification.Title)
                .SetContentText(localNotification.Message)
                .Build();
            Manager.Notify(localNotification.Id, notification);
            Logger.Debug(DEBUG_TAG, $"Notification {localNotification.Id} shown");
        }

        /// <summary>
        /// Shows the notification at the given time (a time passed shows it at once) and raises
        /// ScheduledNotificationAlarmTriggered then; a notification with the same id replaces it.
        /// </summary>
        public void DisplayLocalNotifocation(LocalNotification localNotification, DateTime displayWhen)
        {
            var delay = displayWhen.ToUniversalTime() - DateTime.UtcNow;
            if (delay < TimeSpan.Zero)
            {
                delay = TimeSpan.Zero;
            }

            lock (scheduled)
            {
                CancelScheduled(localNotification.Id);
                scheduled[localNotification.Id] = new Timer(_ =>
                {
                    lock (scheduled)
                    {
                        CancelScheduled(localNotification.Id);
                    }
                    DisplayLocalNotifocation(localNotification);
                    OnScheduledNotificationAlarmTriggered(localNotification);
                }, null, delay, Timeout.InfiniteTimeSpan);
            }
            Logger.Debug(DEBUG_TAG, $"Notification {localNotification.Id} scheduled for {displayWhen:O}");
        }

        public bool RemoveNotification(int id)
        {
            lock (scheduled)
            {
                CancelScheduled(id);
            }
            Manager.Cancel(id);
            return true;
        }

        public void RemoveAllNotfications()
        {
            lock (scheduled)
            {
                foreach (var timer in scheduled.Values)
                {
                    timer.Dispose();
                }
                scheduled.Clear();
            }
            Manager.CancelAll();
        }

        public void OnScheduledNotificationAlarmTriggered(LocalNotification localNotification)
        {
            ScheduledNotificationAlarmTriggered?.Invoke(localNotification);
        }

        private void CancelScheduled(int id)
        {
            if (scheduled.TryGetValue(id, out var timer))
            {
                timer.Dispose();
                scheduled.Remove(id);
            }
        }
    }
}
