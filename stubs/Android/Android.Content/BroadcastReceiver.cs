// Stands in for the Android API (Mono.Android): Android.Content.BroadcastReceiver, IntentFilter and
// the [BroadcastReceiver] attribute, with the delivery of broadcasts: to the receivers registered at
// run time whose filter matches, and to the receivers the manifest declares ([BroadcastReceiver]
// classes of the loaded assemblies with a matching [IntentFilter]), each on the main thread.
// One process plays every app here, so a broadcast meant for another package still reaches the
// receivers registered at run time (the host plays the partner app that way).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();

        public IntentFilter(string action)
        {
            actions.Add(action);
        }

        public void AddAction(string action)
        {
            actions.Add(action);
        }

        internal bool Matches(Intent intent)
        {
            return intent.Action != null && actions.Contains(intent.Action);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Name { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Exported { get; set; }
    }

    internal static class Broadcasts
    {
        static readonly List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> registered = new List<(Context, BroadcastReceiver, IntentFilter)>();

        public static void Register(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (registered)
            {
                registered.Add((context, receiver, filter));
            }
        }

        public static void Unregister(BroadcastReceiver receiver)
        {
            lock (registered)
            {
                if (registered.RemoveAll(entry => entry.Receiver == receiver) == 0)
                {
                    throw new ArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        public static void Send(Intent intent)
        {
            var deliveries = new List<(int Priority, Context Context, Func<BroadcastReceiver> Receiver)>();

            if (intent.Component == null)
            {
                var reached = new HashSet<BroadcastReceiver>();
                lock (registered)
                {
                    foreach (var entry in registered.Where(entry => entry.Filter.Matches(intent)))
                    {
                        // A receiver registered with several filters gets a broadcast once.
                        if (reached.Add(entry.Receiver))
                        {
                            var receiver = entry.Receiver;
                            deliveries.Add((0, entry.Context, () => receiver));
                        }
                    }
                }
            }

            foreach (var declared in Components.ManifestReceivers(intent))
            {
                // A declared receiver is created anew for each broadcast, as on Android.
                var type = declared.Type;
                deliveries.Add((declared.Priority, global::Android.App.Application.Context, () => (BroadcastReceiver)Activator.CreateInstance(type, true)));
            }

            if (deliveries.Count == 0)
            {
                Trace.WriteLine($"Broadcast {intent} reached no receiver", nameof(Broadcasts));
            }

            foreach (var delivery in deliveries.OrderByDescending(delivery => delivery.Priority))
            {
                var copy = new Intent(intent);
                Looper.MainLooper.Dispatcher.Post(() => delivery.Receiver().OnReceive(delivery.Context, copy));
            }
        }
    }
}
