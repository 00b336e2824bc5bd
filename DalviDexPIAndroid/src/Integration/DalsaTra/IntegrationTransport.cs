/*
 * Sends response broadcasts to partner apps and manages the lifetime of the integration service.
 * Each Send method builds a DalsaTraIntegrationResponseIntent with chained setters and passes it
 * to SendBroadcast. SendBroadcast then delivers it to the named partner package, to each resolved
 * receiver, or as an implicit broadcast. StartIntegrationService starts and binds the service,
 * then waits up to 500 ms for the connection callback to hand over the service instance used for
 * status notifications. StopIntegrationServiceResponse depends on the ServiceConnection set by
 * StartIntegrationService, so it must run after it; it stops and unbinds the service, then ends
 * the process.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.LocalBroadcastManager.Content;
using DalviDex.Integration.DalsaTra;
using TellaRen.Settings;
using DalviDexPIAndroid.Integration.Helper;
using DalsaTraIntegration = DalviDex.Integration.DalsaTra;
using static SharedCore.Logging.Logger;
using static SharedCore.Helpers.DateTimeHandler;

namespace DalviDexPIAndroid.Integration.DalsaTra
{
    #region IntegrationTransport
    public class DalsaTraIntegrationTransport : DalsaTraIntegration.IDalsaTraIntegrationTransport
    {
		private const string DEBUG_TAG = nameof(DalsaTraIntegrationTransport);
		/// <summary>
		/// Starts unsignaled and is set only by ServiceConnection_ServiceConnected; being
		/// auto-reset, one Set releases exactly one waiting WaitOne.
		/// </summary>
		private readonly AutoResetEvent ServiceStartFinished = new AutoResetEvent(false);

		private IDalsaTraServiceConnection ServiceConnection { get; set; }
		/// <summary>
		/// Remains null until a bind delivers an IntegrationBinder, so status notification updates
		/// are silently skipped before then.
		/// </summary>
		private DalsaTraIntegrationService IntegrationService { get; set; }

		/// <summary>
		/// The partner bundle is passed through with `as`, so any object that is not a Bundle
		/// arrives as null.
		/// </summary>
		public Task SendRegistrationResponse(string contractResponse, int contractCode, object partnerBundle, string message, string partnerPackageName, string token) =>
			SendBroadcast(new DalsaTraIntegrationResponseIntent(contractResponse)
				.SetCode(contractCode)
				.SetToken(token)
				.SetPassOnPartnerBundle(partnerBundle as Bundle)
				.SetMessage(message), partnerPackageName);

		public void MoveBack()
		{
            MainActivity.MoveToBack();
		}

        /// <summary>
        /// Same response as SendRegistrationResponse without a token; the Task from SendBroadcast
        /// is discarded, which loses nothing because the broadcast is sent synchronously.
        /// </summary>
        public void SendGenericRegistrationResponse(string contractResponse, int contractCode, object partnerBundle, 
			string message, string partnerPackageName) =>
			SendBroadcast(new DalsaTraIntegrationResponseIntent(contractResponse)
				.SetCode(contractCode)
				.SetPassOnPartnerBundle(partnerBundle as Bundle)
				.SetMessage(message), partnerPackageName);

		/// <summary>
		/// Runs on the UI thread; the flags bring an existing MainActivity to the front instead of
		/// stacking a new one, and NewTask is required because the activity is started from the
		/// application context.
		/// </summary>
		public void Focus() => Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
		{
			var _intent = new Intent(Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext, typeof(MainActivity));
			_intent.AddFlags(ActivityFlags.ReorderToFront);
			_intent.AddFlags(ActivityFlags.SingleTop);
			_intent.AddFlags(ActivityFlags.FromBackground);
			_intent.AddFlags(ActivityFlags.NewTask);
			Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext.StartActivity(_intent);
		});

        public void UpdateTransportStatusNotification(string message)
		{
			IntegrationService?.UpdateTransportStatusNotification(message);
		}

        public async Task StartIntegrationService()
		{
			Intent intent = new Intent(Application.Context, typeof(DalsaTraIntegrationService));
			ServiceConnection = new IntegrationServiceConnection();
			ServiceConnection.ServiceConnected += ServiceConnection_ServiceConnected;

            // From Android 8.0 (API 26), a service started while the app may be in the background
            // has to go through StartForegroundService; older versions use StartService.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
				Application.Context.StartForegroundService(new Intent(Application.Context, typeof(DalsaTraIntegrationService)));
			}
			else
			{
				Application.Context.StartService(new Intent(Application.Context, typeof(DalsaTraIntegrationService)));
			}

			// AutoCreate creates the service if it is not yet running; the resulting binder
			// arrives through the connection's ServiceConnected event.
			Application.Context.BindService(intent, ServiceConnection, Bind.AutoCreate);
			// The blocking WaitOne runs on a pool thread so the caller is not blocked; WaitOne
			// returns false on timeout, so timedOut is true when 500 ms pass without a Set.
			var timedOut = await Task.Run(() =>
			{
				Debug(DEBUG_TAG, "Waiting for service to start, using Timeout: 500ms");
				return !ServiceStartFinished.WaitOne(TimeSpan.FromMilliseconds(500d));
			});

			if (timedOut)
			{
				Warn(DEBUG_TAG, "Service start timed out!");
				// Removing the handler means a late connection neither sets IntegrationService nor
				// signals the event, so a later start does not find a stale signal.
				ServiceConnection.ServiceConnected -= ServiceConnection_ServiceConnected;
			}
		}

		private void ServiceConnection_ServiceConnected(object sender, IBinder e)
		{
			// The handler is one-shot, so only the first connection after each start is handled.
			ServiceConnection.ServiceConnected -= ServiceConnection_ServiceConnected;

			// If the binder is set, we are connected and can continue.
			if (e is IntegrationBinder binder)
			{
				IntegrationService = binder.DalsaTraIntegrationService;
			}
			else
			{
				Warn(DEBUG_TAG, $"Binder was not IntegrationBinder, not able to set integration service for status updates. Binder was {e}");
			}

            //Calling Set to finish the wait in StartIntegrationService
            ServiceStartFinished.Set();
		}

		/// <summary>
		/// ServiceConnection must have been set by StartIntegrationService; it is disposed and
		/// cleared here, so a second call without a new start has nothing to unbind.
		/// </summary>
		public async Task StopIntegrationServiceResponse()
		{
			Application.Context.StopService(new Intent(Application.Context, typeof(DalsaTraIntegrationService)));
			Application.Context.UnbindService(ServiceConnection);
			ServiceConnection.Dispose();
			ServiceConnection = null;

			//Delays exiting with one second so possible pending Broadcasts have a chance to be sent out as intended.
            await Task.Delay(1000);
			// Terminates the whole process, so nothing after this call or in other pending tasks
			// runs.
			Java.Lang.JavaSystem.Exit(0);
		}

        /// <summary>
        /// intNumberOfItems counts the found object types, not the client ids, although both lists
        /// are attached as result data.
        /// </summary>
        public Task SendCheckLocksResponse(object partnerBundle, string partnerPackageName, List<string> externalClientIds, List<int> foundClientObjectTypes) =>
            SendBroadcast(new DalsaTraIntegrationResponseIntent("se.renrito.broadcast.partner.RSP_CHK_LOCK")
                .SetCode(DalsaTraIntegrationIntentContract.INTENT_EXTRAS_CODE_OK)
                .SetReturnData("intNumberOfItems", foundClientObjectTypes.Count)
                .SetPassOnPartnerBundle(partnerBundle as Bundle)
                .SetResultData(foundClientObjectTypes, false)
                .SetResultData(externalClientIds.ToArray(), true), partnerPackageName);

        public Task SendGetCustomersResponse(object partnerBundle, string partnerPackageName, List<string> externalClientIds) =>
            SendBroadcast(new DalsaTraIntegrationResponseIntent("se.renrito.broadcast.partner.RSP_GET_CUSTOMERS")
                .SetCode(DalsaTraIntegrationIntentContract.INTENT_EXTRAS_CODE_OK)
                .SetReturnData("intNumberOfItems", externalClientIds.Count)
                .SetPassOnPartnerBundle(partnerBundle as Bundle)
                .SetResultData(externalClientIds.ToArray(), false), partnerPackageName);

        public Task SendBtOpSuccessResponse(object partnerBundle, string partnerPackageName, string deviceControlled) =>
            SendBroadcast(new DalsaTraIntegrationResponseIntent("se.renrito.broadcast.partner.RSP_BT_OP")
                .SetCode(DalsaTraIntegrationIntentContract.INTENT_EXTRAS_CODE_OK)
                .SetPassOnPartnerBundle(partnerBundle as Bundle)
                .SetOperatedDeviceAddress(deviceControlled), partnerPackageName);

        /// <summary>
        /// Every value goes through string interpolation, so a null property becomes an empty
        /// string. The three date values are written as ISO 8601 UTC strings, while
        /// LastKnownServerTime uses its default string form.
        /// </summary>
        public Task SendCoreInformationResponse(object partnerBundle, string partnerPackageName, CoreInformation coreInformation)
		{
			var bundle = new Bundle();
			bundle.PutString("CustomerName", $"{coreInformation.CustomerName}");
			bundle.PutString("RegisteredPhoneName", $"{coreInformation.RegisteredPhoneName}");
			bundle.PutString("AppVersion", $"{coreInformation.AppVersion}");
			bundle.PutString("Identifier", $"{coreInformation.Identifier}");
			bundle.PutString("BluetoothAddress", $"{coreInformation.BluetoothAddress}");
			bundle.PutString("CacheExpirationDate", $"{coreInformation.CacheExpirationDate.GetISO8601UTCString()}");
			bundle.PutString("LastDataSynchronizationTime", $"{coreInformation.LastDataSynchronizationTime.GetISO8601UTCString()}");
			bundle.PutString("LastAccessesSynchronizationTime", $"{coreInformation.LastAccessesSynchronizationTime.GetISO8601UTCString()}");
			bundle.PutString("InstallerName", $"{coreInformation.InstallerName}");
			bundle.PutString("LastKnownServerTime", $"{coreInformation.LastKnownServerTime}");
			bundle.PutString("RenritoCareApplicationVersion", $"{coreInformation.RenritoCareApplicationVersion}");

			return SendBroadcast(new DalsaTraIntegrationResponseIntent("se.renrito.broadcast.partner.RSP_GET_CORE_INFORMATION")
				.SetCode(DalsaTraIntegrationIntentContract.INTENT_EXTRAS_CODE_OK)
				.SetPassOnPartnerBundle(partnerBundle as Bundle)
				.SetResultData(bundle, false), partnerPackageName);
		}

        public Task SendSearchDeviceResponse(object partnerBundle, string partnerPackageName, List<string> externalClientIds) =>
            SendBroadcast(new DalsaTraIntegrationResponseIntent("se.renrito.broadcast.partner.RSP_BT_SEARCH")
                .SetCode(DalsaTraIntegrationIntentContract.INTENT_EXTRAS_CODE_OK)
                .SetReturnData("intNumberOfItems", externalClientIds.Count)
                .SetPassOnPartnerBundle(partnerBundle as Bundle)
                .SetResultData(externalClientIds.ToArray(), false), partnerPackageName);

        /// <summary>
        /// Only one of three routes is taken. A non-blank package name wins even when receivers
        /// resolve. Otherwise one explicit copy goes to each resolved receiver, and an implicit
        /// broadcast is sent only when none resolve.
        /// </summary>
        private Task SendBroadcast(Intent intent, string partnerPackageName)
		{
			var packageManager = Application.Context.PackageManager;
			// Receivers are resolved before the NewTask flag is added, with no query flags.
			var queryBroadcastReceivers = packageManager.QueryBroadcastReceivers(intent, 0);
			//ActivityFlags.NewTask needed to be able to send broadcast from service.
			intent.AddFlags(ActivityFlags.NewTask);

			if (!string.IsNullOrWhiteSpace(partnerPackageName))
			{
				//Package name is present, lets broadcast explicitly
				Info(DEBUG_TAG, $"Sending explicit to Partner {partnerPackageName} Response: {intent}");
				intent.SetPackage(partnerPackageName);
				Application.Context.SendBroadcast(intent);
			}
			//If we can resolve explicit intents, we use those to broadcast. Otherwise we fallback to implicit broadcast
			else if (queryBroadcastReceivers.Count > 0)
			{
				foreach (var item in queryBroadcastReceivers)
				{
					// A fresh copy per receiver keeps each component setting from leaking into the
					// shared intent or the other copies.
					var explicitIntent = new Intent(intent);
					var cn = new ComponentName(item.ActivityInfo.ApplicationInfo.PackageName, item.ActivityInfo.Name);

					explicitIntent.SetComponent(cn);
					Info(DEBUG_TAG, $"Sending explicit response: {explicitIntent}");
					Application.Context.SendBroadcast(explicitIntent);
				}
			}
			else
			{
				// Fallback on implicit broadcast if packagemanager is not able to resolve a concrete intent. (This can happen if target receiver is disabled or not listening to broadcasts atm)
				Warn(DEBUG_TAG, $"Fallback - using implicit intents. Might not be delivered. Response: {intent}");
				Application.Context.SendBroadcast(intent);
			}

			// All sends above happen synchronously, so the returned task is already complete.
			return Task.CompletedTask;
		}
    }

	/// <summary>
	/// Extends IServiceConnection with an event that carries the binder, which lets
	/// DalsaTraIntegrationTransport wait for the service instance.
	/// </summary>
	public interface IDalsaTraServiceConnection : IServiceConnection
	{
		event EventHandler<IBinder> ServiceConnected;
	}
	#endregion
}
