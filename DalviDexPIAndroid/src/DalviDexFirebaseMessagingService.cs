/*
 * Receives Firebase Cloud Messaging pushes and token refreshes. Each data message becomes an
 * IncomingNotificationRequest that is handed to MainActivity.RenritoCore. A visible notification
 * part is only logged. A refreshed token is logged in masked form and stored as DeviceToken on the
 * INativeNotifications implementation registered with the Xamarin.Forms DependencyService.
 */
using System;
using System.Linq;
using Android.App;
using Firebase.Messaging;
using Newtonsoft.Json;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Notifications;
using SharedCore.Notifications.Message;
using TellaRen.Request;
using TellaRen.Response;
using Xamarin.Forms;

namespace DalviDexPIAndroid
{
	[Service(Exported = true)]
	[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
	[IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
	public class DalviDexFirebaseMessagingService : FirebaseMessagingService
	{
		private const string DEBUG_TAG = "DalviDexFirebaseMessagingService";

		// This method is async void, so no caller can observe its failures. The whole body
		// therefore sits in the try below, and any exception from JSON parsing or from
		// ProcessRequest is logged.
		public override async void OnMessageReceived(RemoteMessage message)
		{
			try
			{
				var notification = message.GetNotification();
				var data = message.Data;

				if (notification != null)
				{
					Logger.Debug(DEBUG_TAG, $"Received Notification From: {message.From} Title: {notification.Title} Body: {notification.Body}");
				}

				if (data != null)
				{
					// A "message" entry holds a JSON envelope whose Id, ContentType and
					// JsonContent become the request fields. The return after processing skips the
					// flat-key path below.
					if (data.Any(pair => pair.Key == "message"))
					{
						string jsonContent = data["message"];
						var pushMessage = JsonConvert.DeserializeObject<JsonPushMessage>(jsonContent);

                        await MainActivity.RenritoCore.ProcessRequest<IncomingNotificationRequest, IncomingNotificationResponse>(new IncomingNotificationRequest
						{
							Id = pushMessage.Id,
							MessageType = pushMessage.ContentType,
							Message = pushMessage.JsonContent
						});

						return;
					}

					// Without that entry the payload is treated as flat keys. Every pair is
					// logged, and then Id, ContentType and Content are read directly from the map.
					foreach (var pair in data)
					{
						Logger.Debug(DEBUG_TAG, $"NotificationData Key: {pair.Key} Value: {pair.Value}");
					}

					await MainActivity.RenritoCore.ProcessRequest<IncomingNotificationRequest, IncomingNotificationResponse>(new IncomingNotificationRequest
					{
						Id = data["Id"],
						MessageType = data["ContentType"],
						Message = data["Content"].ToString()
					});
				}
			}
			catch (Exception e)
			{
				Logger.Error(DEBUG_TAG, $"Failed to Process Incoming Notification: {e.ToString()}", new Exception("Failed to Process Incoming Notification", e));
			}
		}

		public override void OnNewToken(string newToken)
		{
			Logger.Debug(DEBUG_TAG, $"Refreshed token: {newToken.MaskWithStars()}");
			SendRegistrationToServer(newToken);
		}

		private void SendRegistrationToServer(string token)
		{
			Logger.Debug(DEBUG_TAG, $"Setting token: {token.MaskWithStars()} to Core");

			// Set the device token as com.google.firebase.MESSAGING_EVENT/INSTANCE_ID_EVENT is raised when a new token is generated.
			// Setting the token here if it wasn't possible to do so when the Device Token was generated (for instance at app start, when it could have been to slow).
			var nativeNotifications = DependencyService.Get<INativeNotifications>();
			// If no implementation is registered, the token is dropped without an error.
			if (nativeNotifications != null)
			{
				nativeNotifications.DeviceToken = token;
			}
		}
	}
}
