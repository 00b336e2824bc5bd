/*
 * Receives bind callbacks for the integration service. A successful connection hands the binder to
 * ServiceConnected subscribers, and a lost connection clears IsServiceBound on
 * MainActivity.DalsaTraIntegrationApi.
 */
using System;
using Android.Content;
using Android.OS;
using SharedCore.Logging;

namespace DalviDexPIAndroid.Integration.DalsaTra
{
    public class IntegrationServiceConnection : Java.Lang.Object, IDalsaTraServiceConnection
    {
        private const string DEBUG_TAG = "IntegrationServiceConnection";

        public event EventHandler<IBinder> ServiceConnected;

        public IntegrationServiceConnection()
        {
            Logger.Info(DEBUG_TAG, "Service connection created!");
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            Logger.Info(DEBUG_TAG, "On Service Connected");
            ServiceConnected?.Invoke(this, service);
        }

        /// <summary>
        /// Android calls this when the bound service's process dies unexpectedly, not on a normal
        /// unbind.
        /// </summary>
        public void OnServiceDisconnected(ComponentName name)
        {
            Logger.Warn(DEBUG_TAG, "On Service Disconnected");
            MainActivity.DalsaTraIntegrationApi.IsServiceBound = false;
        }
    }
}
