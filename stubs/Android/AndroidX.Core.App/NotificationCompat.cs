// Stands in for AndroidX (Xamarin.AndroidX.Core): AndroidX.Core.App.NotificationCompat.Builder.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                notification.ContentTitle = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.ContentText = text;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                notification.SmallIcon = icon;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetOnlyAlertOnce(bool onlyAlertOnce)
            {
                notification.OnlyAlertOnce = onlyAlertOnce;
                return this;
            }

            public Notification Build()
            {
                // Copies only the six values set here; Android's builder also fills defaults, such
                // as the notification's time.
                return new Notification
                {
                    ChannelId = notification.ChannelId,
                    ContentTitle = notification.ContentTitle,
                    ContentText = notification.ContentText,
                    SmallIcon = notification.SmallIcon,
                    ContentIntent = notification.ContentIntent,
                    OnlyAlertOnce = notification.OnlyAlertOnce
                };
            }
        }
    }
}
