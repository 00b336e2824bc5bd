// Stands in for AndroidX (Xamarin.AndroidX.LocalBroadcastManager): the process-local broadcasts,
// delivered to the receivers registered with this manager whose filter matches, on the main thread.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace AndroidX.LocalBroadcastManager.Content
{
    public sealed class LocalBroadcastManager : Java.Lang.Object
    {
        static readonly LocalBroadcastManager instance = new LocalBroadcastManager();

        readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> registered = new List<(BroadcastReceiver, IntentFilter)>();

        LocalBroadcastManager()
        {
        }

        public static LocalBroadcastManager GetInstance(Context context)
        {
            return instance;
        }

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (registered)
            {
                registered.Add((receiver, filter));
            }
        }

        /// <summary>
        /// True when a receiver will get the broadcast.
        /// </summary>
        public bool SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> receivers;
            lock (registered)
            {
                receivers = registered.Where(entry => entry.Filter.Matches(intent)).Select(entry => entry.Receiver).Distinct().ToList();
            }
            foreach (var receiver in receivers)
            {
                var copy = new Intent(intent);
                Looper.MainLooper.Dispatcher.Post(() => receiver.OnReceive(global::Android.App.Application.Context, copy));
            }
            return receivers.Count > 0;
        }
    }
}
