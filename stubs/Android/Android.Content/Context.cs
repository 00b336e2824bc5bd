// Stands in for the Android API (Mono.Android): Android.Content.Context, the app's way to the
// system: its package, assets, system services, activities, services and broadcasts.
using System;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    /// <summary>
    /// Context passes each call straight to another part of the stub: strings go to the resource
    /// table, activities and services to Activity and Service, and receivers and broadcasts to
    /// Broadcasts. System services come from a cache that builds one instance per name on first
    /// request.
    /// </summary>
    [Flags]
    public enum Bind
    {
        AutoCreate = 1
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string BluetoothService = "bluetooth";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string RestrictionsService = "restrictions";
        public const string WifiService = "wifi";

        public virtual Context ApplicationContext => global::Android.App.Application.Context;

        public virtual string PackageName => global::Stubs.Android.Phone.PackageName;

        public PackageManager PackageManager => PackageManager.Current;

        public ContentResolver ContentResolver => ContentResolver.Current;

        public AssetManager Assets => AssetManager.Current;

        /// <summary>
        /// The system service of the name; null for a service this phone does not have.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            return SystemServices.Get(name);
        }

        public string GetString(int resId)
        {
            return ResourceTable.GetString(resId);
        }

        public void StartActivity(Intent intent)
        {
            global::Android.App.Activity.Start(intent, null, 0);
        }

        public ComponentName StartService(Intent service)
        {
            return global::Android.App.Service.Start(service);
        }

        /// <summary>
        /// Here this is the same as StartService; on Android the service must then call
        /// StartForeground soon after, or the system stops it.
        /// </summary>
        public ComponentName StartForegroundService(Intent service)
        {
            return global::Android.App.Service.Start(service);
        }

        public bool StopService(Intent name)
        {
            return global::Android.App.Service.Stop(name);
        }

        public bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            return global::Android.App.Service.BindTo(service, conn, flags);
        }

        public void UnbindService(IServiceConnection conn)
        {
            global::Android.App.Service.Unbind(conn);
        }

        /// <summary>
        /// Registers the receiver for the broadcasts the filter matches; they reach its OnReceive on
        /// the main thread. No sticky broadcasts here: returns null.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Broadcasts.Register(this, receiver, filter);
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            Broadcasts.Unregister(receiver);
        }

        public void SendBroadcast(Intent intent)
        {
            Broadcasts.Send(intent);
        }
    }

    /// <summary>
    /// Stands in for the app's way to the content providers; here only the settings read it.
    /// </summary>
    public sealed class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Current = new ContentResolver();

        ContentResolver()
        {
        }
    }

    public interface IServiceConnection : IDisposable
    {
        void OnServiceConnected(ComponentName name, global::Android.OS.IBinder service);

        void OnServiceDisconnected(ComponentName name);
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    internal static class SystemServices
    {
        static readonly object gate = new object();
        static global::Android.Bluetooth.BluetoothManager bluetooth;
        static global::Android.App.NotificationManager notification;
        static global::Android.OS.PowerManager power;
        static global::Android.Net.Wifi.WifiManager wifi;
        static global::Android.App.ActivityManager activity;
        static RestrictionsManager restrictions;

        public static Java.Lang.Object Get(string name)
        {
            lock (gate)
            {
                switch (name)
                {
                    case Context.BluetoothService:
                        return bluetooth ?? (bluetooth = new global::Android.Bluetooth.BluetoothManager());
                    case Context.NotificationService:
                        return notification ?? (notification = new global::Android.App.NotificationManager());
                    case Context.PowerService:
                        return power ?? (power = new global::Android.OS.PowerManager());
                    case Context.WifiService:
                        return wifi ?? (wifi = new global::Android.Net.Wifi.WifiManager());
                    case Context.ActivityService:
                        return activity ?? (activity = new global::Android.App.ActivityManager());
                    case Context.RestrictionsService:
                        return restrictions ?? (restrictions = new RestrictionsManager());
                    default:
                        return null;
                }
            }
        }
    }
}
