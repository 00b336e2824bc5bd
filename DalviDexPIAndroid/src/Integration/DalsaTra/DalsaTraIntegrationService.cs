/*
 * Runs the DalsaTra integration as a foreground service that clients in the same process bind to.
 * OnCreate posts a notification and promotes the service with StartForeground.
 * UpdateTransportStatusNotification later replaces that notification by posting under the same
 * SERVICE_ID. Removing the app's task stops the service and exits the application.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using SharedCore.Logging;

namespace DalviDexPIAndroid.Integration.DalsaTra
{
	[Service(Exported = false, IsolatedProcess = false)]
	public class DalsaTraIntegrationService : Service
	{
        private const int SERVICE_ID = 1338;
	    private const string NOTIFICATION_CHANNEL_ID = "XONEPI_NOTIFICATIONS";
		private const string DEBUG_TAG = "DalsaTraIntegrationService";

	    public DalsaTraIntegrationService()
	    {
            Logger.Info(DEBUG_TAG, "Created");
	    }

		public override void OnCreate()
		{
			base.OnCreate();

			Logger.Info(DEBUG_TAG, "OnCreate");

		    var notification = CreateNotification("First created");
			
		    // StartForeground ties this notification to SERVICE_ID, so later posts with that id
		    // replace its title.
		    StartForeground(SERVICE_ID, notification);
		}

	    public override void OnDestroy()
	    {
			base.OnDestroy();

			Logger.Info(DEBUG_TAG, "OnDestroy");
		}

		public override void OnTaskRemoved(Intent rootIntent)
		{
			base.OnTaskRemoved(rootIntent);

		    Logger.Info(DEBUG_TAG, "OnTaskRemoved");
		    Logger.Info(DEBUG_TAG, rootIntent.Action);
		    Logger.Info(DEBUG_TAG, rootIntent.Type);
		    Logger.Info(DEBUG_TAG, "Attempting to stopp RenritoDalviDexService");

		    // Stopping the service and then exiting the application means that swiping the task
		    // away ends the integration instead of leaving the service running.
		    var intentService = new Intent(Application.Context, typeof(DalsaTraIntegrationService));
		    Application.Context.StopService(intentService);

            Xamarin.Forms.DependencyService.Get<SharedCore.Device.INativeImplementations>().ExitApplication();
        }

	    public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
	    {
            Logger.Info(DEBUG_TAG, "OnStartCommand");

			// Sticky asks the system to recreate the service after it is killed. In that case
			// OnStartCommand may be called with a null intent.
			return StartCommandResult.Sticky;
	    }

	    public override IBinder OnBind(Intent intent)
	    {
			Logger.Info(DEBUG_TAG, "Client bound to service");
			
            // The binder holds a direct reference to this instance, which only callers in the same
            // process can use.
            return new IntegrationBinder(this);
	    }

		public void UpdateTransportStatusNotification(string message)
		{
		    var notification = CreateNotification(message);

			var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
			notificationManager.Notify(SERVICE_ID, notification);
		}

	    private Notification CreateNotification(string title)
	    {
		    var intent = new Intent(Application.Context, typeof(MainActivity));
		    // Tapping the notification opens MainActivity. Immutable is required for pending
		    // intents on Android 12 and later, and UpdateCurrent refreshes the extras of an
		    // existing matching pending intent.
		    var pendingIntent = PendingIntent.GetActivity(Application.Context, 0, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

		    var builder = new NotificationCompat.Builder(Application.Context, NOTIFICATION_CHANNEL_ID)
			    .SetContentTitle(title)
			    .SetContentText(string.Empty)
				.SetSmallIcon(2131165501)
			    .SetContentIntent(pendingIntent)
			    .SetOnlyAlertOnce(true);

		    var manager = GetSystemService(Context.NotificationService) as NotificationManager;

		    // Notification channels exist only from Android 8.0. Creating a channel with an
		    // existing id does not add a duplicate, so repeating this for every notification still
		    // leaves a single channel.
		    if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
		    {
			    NotificationChannel notificationChannel = new NotificationChannel(NOTIFICATION_CHANNEL_ID, GetString(2131558429), NotificationImportance.Default);
			    manager.CreateNotificationChannel(notificationChannel);
		    }

		    return builder.Build();
	    }
    }

    /// <summary>
    /// Lets a bound client in the same process reach the running DalsaTraIntegrationService
    /// instance.
    /// </summary>
    class IntegrationBinder : Binder
    {
        public DalsaTraIntegrationService DalsaTraIntegrationService { get; set; }

        public IntegrationBinder(DalsaTraIntegrationService dalsaTraIntegrationService)
        {
            this.DalsaTraIntegrationService = dalsaTraIntegrationService;
        }
    }
}
