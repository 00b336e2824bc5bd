// Stands in for the Android API (Mono.Android): Android.App.Notification, NotificationManager,
// NotificationChannel and PendingIntent. There is no status bar here: the manager keeps the posted
// notifications by id and writes each one to the trace.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Android.Content;

namespace Android.App
{
    public enum NotificationImportance
    {
        Default = 3
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x4000000,
        UpdateCurrent = 0x8000000
    }

    public class Notification : Java.Lang.Object
    {
        internal string ChannelId { get; set; }

        internal string ContentTitle { get; set; }

        internal string ContentText { get; set; }

        internal int SmallIcon { get; set; }

        internal PendingIntent ContentIntent { get; set; }

        internal bool OnlyAlertOnce { get; set; }

        public override string ToString()
        {
            return $"Notification(channel={ChannelId} title={ContentTitle} text={ContentText})";
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        internal string Id { get; }

        internal string Name { get; }

        internal NotificationImportance Importance { get; }
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<int, Notification> posted = new Dictionary<int, Notification>();
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        internal NotificationManager()
        {
        }

        public void Notify(int id, Notification notification)
        {
            lock (posted)
            {
                posted[id] = notification;
            }
            Trace.WriteLine($"Notification {id}: {notification}", nameof(NotificationManager));
        }

        public void Cancel(int id)
        {
            lock (posted)
            {
                posted.Remove(id);
            }
        }

        public void CancelAll()
        {
            lock (posted)
            {
                posted.Clear();
            }
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
            {
                // A repeated id replaces the whole channel here, importance included; Android
                // keeps an existing channel's importance and updates only fields such as its name.
                channels[channel.Id] = channel;
            }
        }
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent, PendingIntentFlags flags)
        {
            Intent = intent;
            Flags = flags;
        }

        internal Intent Intent { get; }

        internal PendingIntentFlags Flags { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // This always gives a new object and ignores the request code; Android reuses a
            // matching pending intent and, under UpdateCurrent, updates its extras.
            return new PendingIntent(new Intent(intent), flags);
        }
    }
}
