// Stands in for the Android API (Mono.Android): Android.App.Service, the [Service] and
// [IntentFilter] attributes and the life of services. A service is created on the main thread when
// first started or bound (OnCreate), gets each start (OnStartCommand) and each first bind (OnBind,
// then the connection's OnServiceConnected), and is destroyed (OnDestroy) once it is stopped and
// no connection is bound to it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum StartCommandResult
    {
        Sticky = 1,
        NotSticky = 2
    }

    [Flags]
    public enum StartCommandFlags
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }

        public bool IsolatedProcess { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public int Priority { get; set; }
    }

    public abstract class Service : Context
    {
        sealed class Running
        {
            public Service Instance;
            public bool Started;
            public int LastStartId;
            public IBinder Binder;
            public readonly List<IServiceConnection> Connections = new List<IServiceConnection>();
        }

        static readonly Dictionary<Type, Running> running = new Dictionary<Type, Running>();
        static readonly Dictionary<IServiceConnection, Type> bindings = new Dictionary<IServiceConnection, Type>();

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnDestroy()
        {
        }

        public virtual void OnTaskRemoved(Intent rootIntent)
        {
        }

        /// <summary>
        /// The service runs in the foreground: its notification is posted.
        /// </summary>
        public void StartForeground(int id, Notification notification)
        {
            ((NotificationManager)GetSystemService(NotificationService)).Notify(id, notification);
        }

        internal static ComponentName Start(Intent intent)
        {
            var type = Components.ServiceFor(intent);
            if (type == null)
            {
                Trace.WriteLine($"Unable to start service {intent}: not found", nameof(Service));
                return null;
            }

            Looper.MainLooper.Dispatcher.Post(() =>
            {
                var record = Create(type);
                record.Started = true;
                record.Instance.OnStartCommand(intent, 0, ++record.LastStartId);
            });
            return new ComponentName(global::Stubs.Android.Phone.PackageName, Components.NameOf(type));
        }

        internal static bool Stop(Intent intent)
        {
            var type = Components.ServiceFor(intent);
            if (type == null)
            {
                return false;
            }

            Looper.MainLooper.Dispatcher.Post(() =>
            {
                Running record;
                lock (running)
                {
                    running.TryGetValue(type, out record);
                }
                if (record != null)
                {
                    record.Started = false;
                    DestroyIfUnused(type, record);
                }
            });
            // This is true whenever the service type is found, even if it was not running; Android
            // returns false when no matching service is running.
            return true;
        }

        internal static bool BindTo(Intent intent, IServiceConnection connection, Bind flags)
        {
            var type = Components.ServiceFor(intent);
            if (type == null)
            {
                return false;
            }

            lock (running)
            {
                bindings[connection] = type;
            }

            Looper.MainLooper.Dispatcher.Post(() =>
            {
                Running record;
                lock (running)
                {
                    running.TryGetValue(type, out record);
                }
                if (record == null)
                {
                    if (!flags.HasFlag(Bind.AutoCreate))
                    {
                        // Here the connection is never told anything if the service is started
                        // later; Android, without AutoCreate, connects it once the service starts.
                        return;
                    }
                    record = Create(type);
                }

                if (record.Binder == null)
                {
                    // OnBind is asked once per service here, whatever the intent; Android asks
                    // once for each distinct intent and gives that binder to later clients with an
                    // equal intent.
                    record.Binder = record.Instance.OnBind(intent);
                }
                record.Connections.Add(connection);
                connection.OnServiceConnected(new ComponentName(global::Stubs.Android.Phone.PackageName, Components.NameOf(type)), record.Binder);
            });
            return true;
        }

        internal static void Unbind(IServiceConnection connection)
        {
            Type type;
            lock (running)
            {
                if (!bindings.Remove(connection, out type))
                {
                    throw new ArgumentException("Service not registered: " + connection);
                }
            }

            Looper.MainLooper.Dispatcher.Post(() =>
            {
                Running record;
                lock (running)
                {
                    running.TryGetValue(type, out record);
                }
                if (record != null)
                {
                    record.Connections.Remove(connection);
                    DestroyIfUnused(type, record);
                }
            });
        }

        static Running Create(Type type)
        {
            lock (running)
            {
                if (running.TryGetValue(type, out var existing))
                {
                    return existing;
                }
            }

            var record = new Running { Instance = (Service)Activator.CreateInstance(type, true) };
            record.Instance.OnCreate();
            lock (running)
            {
                running[type] = record;
            }
            return record;
        }

        static void DestroyIfUnused(Type type, Running record)
        {
            if (record.Started || record.Connections.Count > 0)
            {
                return;
            }
            lock (running)
            {
                if (!running.Remove(type))
                {
                    return;
                }
            }
            record.Instance.OnDestroy();
        }
    }
}
