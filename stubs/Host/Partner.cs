// Stands in for the partner app (DalsaTra) on the phone: it sends the partner broadcasts to the
// app's DalsaTraIntegrationBroadcastReceiver and receives the app's reply broadcasts.
using System;
using Android.App;
using Android.Content;
using DalviDex.Integration.DalsaTra;

namespace Stubs.Host
{
    public sealed class Partner : BroadcastReceiver
    {
        /// <summary>The partner app's package, which it names in START_SERVICE.</summary>
        public const string PackageName = "se.dalsatra.partner";

        private const string ActionPrefix = "se.renrito.broadcast.partner.";

        public Partner()
        {
            var filter = new IntentFilter(DalsaTraIntegrationIntentContract.INTENT_RESPONSE_SERVICE_NOT_RUNNING);
            foreach (string reply in DalsaTraIntegrationIntentContract.INTENT_DICTIONARY.Values)
            {
                filter.AddAction(reply);
            }
            Application.Context.RegisterReceiver(this, filter);
        }

        /// <summary>Raised on the main thread with each reply broadcast.</summary>
        public event Action<Intent> Replied;

        public override void OnReceive(Context context, Intent intent)
        {
            Replied?.Invoke(intent);
        }

        /// <summary>
        /// Sends a partner broadcast: the action by its short name (LOGIN) or in full, with extras
        /// that are strings, numbers (int), string lists (string[]) or bundles (the pass-on bundle).
        /// </summary>
        public static void Send(string action, params (string Key, object Value)[] extras)
        {
            var intent = new Intent(action.StartsWith(ActionPrefix) ? action : ActionPrefix + action);
            intent.AddFlags(ActivityFlags.ReceiverForeground);
            foreach (var extra in extras)
            {
                switch (extra.Value)
                {
                    case int number:
                        intent.PutExtra(extra.Key, number);
                        break;
                    case string[] list:
                        intent.PutExtra(extra.Key, list);
                        break;
                    case global::Android.OS.Bundle bundle:
                        intent.PutExtra(extra.Key, bundle);
                        break;
                    default:
                        intent.PutExtra(extra.Key, (string)extra.Value);
                        break;
                }
            }
            Application.Context.SendBroadcast(intent);
        }

        public static string Describe(Intent reply)
        {
            return $"{reply.Action.Replace(ActionPrefix, string.Empty)} {reply.Extras}";
        }
    }
}
