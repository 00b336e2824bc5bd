/*
 * Handles app-internal broadcasts that ask to start or stop a service or to send the main activity
 * to the back. The receiver is not exported, so other apps cannot reach it. Actions are compared
 * against DalviDexBroadcastReceiverContract constants. Any other action, including the
 * boot-completed broadcast named in the intent filter, is only logged.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using SharedCore.Logging;
using RalriTra.Device;

namespace DalviDexPIAndroid
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { Intent.ActionBootCompleted })]
    internal class DalviDexPILocalBroadcastReceiver : BroadcastReceiver
    {
        private readonly string DEBUG_TAG = "DalviDexPILocalBroadcastReceiver";

        public override void OnReceive(Context context, Intent intent)
        {
            Logger.Info(DEBUG_TAG, $"BroadCastReceiver.OnReceive called, Processing Intent {intent.Action}");

            if (intent.Action.Equals(DalviDexBroadcastReceiverContract.REQUEST_SERVICE_START))
	        {
	            Logger.Info(DEBUG_TAG, "Starting RenritoSoundService");
	            var intentService = new Intent(Application.Context, typeof(DalviDexPILocalBroadcastReceiver));

	            // From Android 8.0 (API 26), StartForegroundService is used because background
	            // apps may not start ordinary services there. The started service must then call
	            // StartForeground promptly.
	            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
	            {
	                Application.Context.StartForegroundService(intentService);       
	            }
	            else
	            {
	                Application.Context.StartService(intentService);
	            }
	        }
            else if (intent.Action.Equals(DalviDexBroadcastReceiverContract.REQUEST_SERVICE_STOP))
	        {
	            Logger.Info(DEBUG_TAG, "Stopping RenritoSoundService");
	            var intentService = new Intent(Application.Context, typeof(DalviDexPILocalBroadcastReceiver));
	            Application.Context.StopService(intentService);
	        }
            else if (intent.Action.Equals(DalviDexBroadcastReceiverContract.REQUEST_MOVE_TO_BACK))
            {
                Logger.Info(DEBUG_TAG, "Moving to back");
                MainActivity.MoveToBack();
            }
        }
    }
}
