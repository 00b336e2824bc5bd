// Stands in for Firebase Cloud Messaging (Xamarin.Firebase.Messaging): FirebaseMessagingService and
// RemoteMessage. As on the phone, a push message arrives as an intent for the app's messaging
// service ("com.google.firebase.MESSAGING_EVENT", the message's fields as extras: "from",
// "gcm.notification.title", "gcm.notification.body", the data pairs), and a new token as
// "com.google.firebase.messaging.NEW_TOKEN" with extra "token"; the host plays Firebase and sends
// them to the service with Context.StartService (the intent's component naming the service).
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";
        const string NewTokenEvent = "com.google.firebase.messaging.NEW_TOKEN";

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            switch (intent?.Action)
            {
                case MessagingEvent:
                    OnMessageReceived(new RemoteMessage(intent.Extras ?? new Bundle()));
                    break;
                case NewTokenEvent:
                    OnNewToken(intent.GetStringExtra("token"));
                    break;
            }
            return StartCommandResult.NotSticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        const string NotificationTitle = "gcm.notification.title";
        const string NotificationBody = "gcm.notification.body";

        readonly Bundle bundle;

        public RemoteMessage(Bundle bundle)
        {
            this.bundle = new Bundle(bundle);
        }

        public string From => bundle.GetString("from");

        /// <summary>
        /// The data pairs: every string entry that is not one of the message's own fields.
        /// </summary>
        public IDictionary<string, string> Data
        {
            get
            {
                return bundle.Keys
                    .Where(key => key != "from" && key != "collapse_key" && key != "message_type" && !key.StartsWith("google.") && !key.StartsWith("gcm."))
                    .Where(key => bundle.GetString(key) != null)
                    .ToDictionary(key => key, key => bundle.GetString(key));
            }
        }

        /// <summary>
        /// The notification part; null for a data-only message.
        /// </summary>
        public Notification GetNotification()
        {
            return bundle.ContainsKey(NotificationTitle) || bundle.ContainsKey(NotificationBody)
                ? new Notification(bundle.GetString(NotificationTitle), bundle.GetString(NotificationBody))
                : null;
        }

        public class Notification : Java.Lang.Object
        {
            internal Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }
}
