// Stands in for the Android API (Mono.Android): Android.App.Activity and the starting of
// activities. The app's activities are created on the main thread (OnCreate, then OnStart); one
// that is already created is brought to the front instead, and restarts (OnRestart) if it had
// stopped: MoveTaskToBack, or the home button, stops it (OnStop). The system activities the app starts
// for a result: the request to make Bluetooth discoverable (granted: the adapter is discoverable for
// the asked duration, the result is that duration) and the overlay permission settings (left as
// they are: Canceled). Anything else finds no activity on this phone (ActivityNotFoundException).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum Result
    {
        Ok = -1,
        Canceled = 0
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        static readonly List<Activity> created = new List<Activity>();

        bool stopped;

        public global::Android.Views.Window Window { get; } = new global::Android.Views.Window();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Start(intent, this, requestCode);
        }

        /// <summary>
        /// The app's task goes behind the others: the activity stops, on the main thread.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot)
        {
            Looper.MainLooper.Dispatcher.Post(() =>
            {
                if (!stopped)
                {
                    Trace.WriteLine($"{GetType().Name} moved its task to the back", nameof(Activity));
                    stopped = true;
                    OnStop();
                }
            });
            return true;
        }

        internal static bool IsSystemActivity(string action)
        {
            return action == global::Android.Bluetooth.BluetoothAdapter.ActionRequestDiscoverable
                || action == global::Android.Provider.Settings.ActionManageOverlayPermission;
        }

        internal static void Start(Intent intent, Activity caller, int requestCode)
        {
            if (intent.Component != null)
            {
                var type = intent.Component.PackageName == global::Stubs.Android.Phone.PackageName
                    ? Components.FindType(intent.Component.ClassName, typeof(Activity))
                    : null;
                if (type == null)
                {
                    throw new ActivityNotFoundException("Unable to find explicit activity class " + intent.Component);
                }
                Looper.MainLooper.Dispatcher.Post(() => Launch(type));
                return;
            }

            if (intent.Action == Intent.ActionView && (intent.Package ?? global::Stubs.Android.Phone.StorePackageName) == global::Stubs.Android.Phone.StorePackageName
                && intent.Data?.ToString().StartsWith("market:") == true)
            {
                global::Stubs.Android.Phone.OpenStore(intent.Data.ToString());
                return;
            }

            if (!IsSystemActivity(intent.Action))
            {
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            }

            var result = Result.Canceled;
            if (intent.Action == global::Android.Bluetooth.BluetoothAdapter.ActionRequestDiscoverable)
            {
                var duration = intent.GetIntExtra(global::Android.Bluetooth.BluetoothAdapter.ExtraDiscoverableDuration, 120);
                global::Android.Bluetooth.BluetoothAdapter.DefaultAdapter?.MakeDiscoverable(duration);
                result = (Result)duration;
            }

            if (caller != null)
            {
                Looper.MainLooper.Dispatcher.Post(() => caller.OnActivityResult(requestCode, result, null));
            }
        }

        static void Launch(Type type)
        {
            Activity activity;
            lock (created)
            {
                activity = created.FirstOrDefault(candidate => candidate.GetType() == type);
            }

            if (activity != null)
            {
                Trace.WriteLine($"{type.Name} brought to the front", nameof(Activity));
                global::Plugin.CurrentActivity.CrossCurrentActivity.Track(activity);
                if (activity.stopped)
                {
                    activity.stopped = false;
                    activity.OnRestart();
                }
                return;
            }

            activity = (Activity)Activator.CreateInstance(type, true);
            lock (created)
            {
                created.Add(activity);
            }
            global::Plugin.CurrentActivity.CrossCurrentActivity.Track(activity);
            activity.OnCreate(null);
            activity.OnStart();
        }
    }
}
