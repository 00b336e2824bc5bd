/*
 * Relays insert, update, remove and clear events from an SQLite storage to subscribers registered
 * per model type, optionally narrowed to a single object id. Subscriptions keep only weak
 * references to the listener and to the callback's target, and subscriptions whose references have
 * died are pruned on each Send or StopListen. Non-blocking callbacks each run on their own
 * long-running task. Blocking callbacks are queued and awaited one by one by a single background
 * processing task, so they run in the order they were sent. Dispose detaches the manager from the
 * storage events.
 */
using SharedCore.Logging;
using SharedCore.Storage.BaseSQLite;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace SharedCore.Model.EventManager
{
	public class ModelEventManager : IModelEventManager, IDisposable
	{
        private const string DEBUG_TAG = nameof(ModelEventManager);

		/// <summary>
		/// Holds the subscriptions for each model type; each list is also the lock object that
		/// guards its own contents.
		/// </summary>
		private readonly ConcurrentDictionary<Type, List<Subscription>> listeners = new ConcurrentDictionary<Type, List<Subscription>>();

        /// <summary>
        /// Blocking callbacks waiting for the processing task, in the order they were sent.
        /// </summary>
        private readonly ConcurrentQueue<QueuedTriggeredSubscription> queuedSubscriptions = new ConcurrentQueue<QueuedTriggeredSubscription>();

        private readonly IBaseSQLiteStorage storage;

        /// <summary>
        /// True while a processing task runs. It is written only under processingBalanceLock, so
        /// Send starts at most one processing task at a time.
        /// </summary>
        private bool processingTaskOngoing = false;

        private readonly object processingBalanceLock = new object();

        public ModelEventManager(IBaseSQLiteStorage baseSQLiteStorage)
        {
            storage = baseSQLiteStorage;

            storage.Inserted += OnInserted;
            storage.Updated += OnUpdated;
            storage.Removed += OnRemoved;
            storage.Cleared += OnCleared;
        }

        private void OnCleared(object sender, IBaseSQLiteStorageEventArgs eventArgs)
        {
            // Clear events carry an empty object id, so only subscriptions with a null or empty id
            // receive them.
            Send(eventArgs.Type, EventType.Cleared, string.Empty);
        }

        private void OnRemoved(object sender, IBaseSQLiteStorageEventArgs eventArgs)
        {
            Send(eventArgs.Type, EventType.Remove, eventArgs.ObjectId);
        }

        private void OnUpdated(object sender, IBaseSQLiteStorageEventArgs eventArgs)
        {
            Send(eventArgs.Type, EventType.Update, eventArgs.ObjectId);
        }

        private void OnInserted(object sender, IBaseSQLiteStorageEventArgs eventArgs)
        {
            Send(eventArgs.Type, EventType.Insert, eventArgs.ObjectId);
        }

        ~ModelEventManager()
		{
			Dispose(false);
		}

        /// <summary>
        /// A null or empty objectID subscribes to every object of type T for the given event type.
        /// </summary>
        public void ListenFor<T>(object listener, EventType eventType, string objectID, SQLiteEvent callback,
            bool isBlocking = false)
        {
            // If two threads race here, TryAdd keeps the first list and drops the other, so both
            // subscriptions end up in the same list.
            if (!listeners.ContainsKey(typeof(T)))
                listeners.TryAdd(typeof(T), new List<Subscription>());

            lock (listeners[typeof(T)])
                listeners[typeof(T)].Add(new Subscription(listener, eventType, objectID, callback, isBlocking));
        }

        private int Send(Type type, EventType eventType, string objectID)
        {
            if (!listeners.ContainsKey(type))
                return 0;

            Subscription[] subscriptions;

            lock (listeners[type])
            {
                // Dead subscriptions are pruned before matching so they are not selected below. A
                // callback whose delegate has no target, such as a static method, counts as dead
                // here.
                listeners[type].RemoveAll(p => !p.IsCallbackTargetAlive);

                Logger.Developer(DEBUG_TAG, $"{listeners[type].Count} listeners left after cleaning based on dead callbacks...");

                listeners[type].RemoveAll(p => !p.IsListenerAlive);

                Logger.Developer(DEBUG_TAG, $"{listeners[type].Count} listeners left after cleaning based on dead listeners...");

                // Matches on event type and on either the exact object id or a wildcard
                // subscription with a null or empty id. The array copy lets the callbacks run
                // outside the lock.
                subscriptions = listeners[type].Where(x => x.EventType == eventType && (x.ObjectId == objectID || string.IsNullOrEmpty(x.ObjectId))).ToArray();
            }

            Logger.Debug(DEBUG_TAG, $"Found {subscriptions.Count()} subscriptions");

            var amountSent = 0;

            foreach (var subscription in subscriptions)
            {
                // Callback rebuilds the delegate from the weak target, so it is null if the target
                // was collected after pruning.
                if (subscription?.Callback != null)
                {
                    if (subscription.IsBlocking)
                        queuedSubscriptions.Enqueue(new QueuedTriggeredSubscription(type, eventType, objectID,
                            subscription.Callback));
                    else
                    {
                        #pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
			            Task.Factory.StartNew(() => subscription.Callback.Invoke(type, eventType, objectID), TaskCreationOptions.LongRunning);
			            #pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                    }

                    // Counts callbacks that were dispatched, whether queued or started, not
                    // callbacks that have completed.
                    amountSent++;
                }
                else
                    Logger.Info("", "Found null handler");
            }

            Logger.Developer(DEBUG_TAG, "Entering processing balance lock...");
            lock (processingBalanceLock)
            {
                Logger.Developer(DEBUG_TAG, "Attempting to start task");
                // A processing task is started on every Send while none is running, even if
                // nothing was queued. In that case the task logs a missing event once and stops.
                if (!processingTaskOngoing)
                {
                    Logger.Developer(DEBUG_TAG, "Starting task...!");
                    processingTaskOngoing = true;

                    #pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
		            Task.Factory.StartNew(ProccesQueuedTriggeredSubscriptions, TaskCreationOptions.LongRunning);
		            #pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                    Logger.Developer(DEBUG_TAG, "Task started!");
                }
                else
                {
                    Logger.Developer(DEBUG_TAG, "Task already started!");
                }
            }

            return amountSent;
        }

        public int Send<T>(EventType eventType, string objectID)
        {
            return Send(typeof(T), eventType, objectID);
        }

		public int StopListen<T>(object listener, EventType eventType, string objectId)
		{
			int amountRemoved = 0;

			if (!listeners.ContainsKey(typeof(T)))
				return 0;

			lock (listeners[typeof(T)])
			{
				listeners[typeof(T)].RemoveAll(p => !p.IsCallbackTargetAlive || !p.IsListenerAlive);

                // Removal needs the same listener instance, the same event type and the exact
                // object id, so null and empty ids do not match each other here. The return value
                // counts only these removals, not the dead subscriptions pruned just above.
                amountRemoved = listeners[typeof(T)].RemoveAll(p =>
					p.Listener == listener && p.EventType == eventType && p.ObjectId == objectId);
			}

			return amountRemoved;
		}

        private async Task ProccesQueuedTriggeredSubscriptions()
        {
            Logger.Developer(DEBUG_TAG, $"Starting processing task!");
            // Send enqueues before it takes processingBalanceLock, and this loop rechecks the
            // queue count under that lock. An item queued while the task is finishing is therefore
            // handled either by this loop or by a new task that Send starts.
            while (processingTaskOngoing)
            {
                var success = queuedSubscriptions.TryDequeue(out var handlingTask);

                Logger.Developer(DEBUG_TAG, success.ToString());

                try
                {
                    // Blocking callbacks are awaited one at a time, so each one finishes before
                    // the next queued one starts. Exceptions are logged and the loop continues.
                    if (success && handlingTask != null)
                       await handlingTask.Delegate.Invoke(handlingTask.Type, handlingTask.EventType,
                            handlingTask.ObjectID);
                    else if (handlingTask == null)
                        Logger.Warn(DEBUG_TAG, "Missing event to handle in Queue");
                }
                catch (Exception e)
                {
                    Logger.Error(DEBUG_TAG, "Exception while processing event", e);
                }

                lock (processingBalanceLock)
                    processingTaskOngoing = queuedSubscriptions.Count > 0;
            }

            Logger.Developer(DEBUG_TAG, $"Ending processing task!");
        }

		#region Dispose
		/// <summary>
		/// Both paths detach from the storage events, including the finalizer path where disposing
		/// is false.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
            storage.Inserted -= OnInserted;
            storage.Updated -= OnUpdated;
            storage.Removed -= OnRemoved;
            storage.Cleared -= OnCleared;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

        /// <summary>
        /// Records a subscription without keeping its listener or callback target alive. The
        /// callback is stored as a MethodInfo plus a weak reference to its target and is rebuilt on
        /// demand.
        /// </summary>
        private sealed class Subscription
        {
            private readonly WeakReference<object> callbackTargetWeakReference;
            private readonly WeakReference<object> listenerWeakReference;
            private readonly MethodInfo methodInfo;

            public Subscription(object listener, EventType eventType, string objectId, SQLiteEvent callback, bool isBlocking)
            {
                IsBlocking = isBlocking;
                EventType = eventType;
                ObjectId = objectId;
                methodInfo = callback.Method;
                callbackTargetWeakReference = new WeakReference<object>(callback.Target);
                listenerWeakReference = new WeakReference<object>(listener);
            }

            public bool IsBlocking { get; private set; }

            public EventType EventType { get; private set; }

            public string ObjectId { get; private set; }

            public bool IsCallbackTargetAlive
            {
                get
                {
                    return callbackTargetWeakReference.TryGetTarget(out var target);
                }
            }

            public bool IsListenerAlive
            {
                get
                {
                    return listenerWeakReference.TryGetTarget(out var target);
                }
            }

            public object Listener
            {
                get
                {
                    if (listenerWeakReference.TryGetTarget(out var target))
                    {
                        return target;
                    }
                    return null;
                }
            }

            public SQLiteEvent Callback
            {
                get
                {
                    if (callbackTargetWeakReference.TryGetTarget(out var target))
                    {
                        // The final true makes CreateDelegate throw when the method cannot bind to
                        // the target, instead of returning null.
                        return Delegate.CreateDelegate(typeof(SQLiteEvent), target, methodInfo, true) as SQLiteEvent;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// A snapshot of one triggered blocking callback. It holds the delegate strongly, which
        /// keeps the callback's target alive until the processing task runs it.
        /// </summary>
        private sealed class QueuedTriggeredSubscription
        {
            public QueuedTriggeredSubscription(Type type, EventType eventType, string objectID, SQLiteEvent @delegate)
            {
                Type = type;
                EventType = eventType;
                ObjectID = objectID;
                Delegate = @delegate;
            }

            public Type Type { get; internal set; }
            public EventType EventType { get; internal set; }
            public string ObjectID { get; internal set; }
            public SQLiteEvent Delegate { get; internal set; }
        }
	}
}
