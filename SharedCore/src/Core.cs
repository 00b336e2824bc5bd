/*
 * Runs application requests through a bounded, conflict-aware pipeline and drives a periodic
 * background tick for derived cores. ProcessRequest makes a caller wait when OngoingRequests is at
 * capacity. It then cancels or refuses clashing ongoing requests via ClearConflictingRequests, and
 * tracks the request in OngoingRequests until it ends, after which it wakes one waiting caller.
 * The timer path reads the same list through CoreBusy, so no tick runs while any request is in
 * flight, and TimerIsCurrentlyTicking keeps ticks from overlapping. Status text and system
 * messages are relayed to subscribers of the CoreStatusUpdate and SystemMessage events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SharedCore.Analytics;
using SharedCore.ApplicationConfiguration;
using SharedCore.CoreBlockers;
using SharedCore.Device;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.NFC;
using SharedCore.Request;
using SharedCore.Response;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Storage.BaseSQLite;
using SharedCore.Time;
using Xamarin.Forms;
using SharedResources;

namespace SharedCore{

    /// <summary>
    /// Carries one status update for SetStatus, which unpacks its three values into the
    /// CoreStatusUpdate event.
    /// </summary>
    public class CoreStatusUpdateEventArgs : EventArgs{
        /// <summary>
        /// When the caller passes only a message, the cancel flag defaults to false and progress to
        /// -1.
        /// </summary>
        public CoreStatusUpdateEventArgs(string status, bool cancelSupported = false, int progress = -1) {
            Message = status;
            CancelSupported = cancelSupported;
            Progress = progress;
        }

        public string Message { get; private set; }
        public bool CancelSupported { get; private set; }
        public int Progress { get; private set; }
    }

    /// <summary>
    /// Derived cores must supply TimerTicked, the work done on each allowed tick, and
    /// IsCoreRegistered.
    /// </summary>
    public abstract class Core : ISharedCore {
        private const string DEBUG_TAG = "SharedCore";
        public string AppVersion { get; private set; } = string.Empty;
        /// <summary>
        /// Holds every request currently inside ProcessRequest; its Capacity is the limit at which
        /// further callers wait in line.
        /// </summary>
        public ConcurrentObservableList<AbstractCancellableRequest> OngoingRequests { get; private set; } = new ConcurrentObservableList<AbstractCancellableRequest>(10);
        public SpecialFeatures SpecialFeatures { get; set; }
        public bool InitCompleted { get; set; } = false;
        public bool IsInSleep { get; set; } = false;
        public DateTime? EnteredSleepAt { get; set; } = null;

        /// <summary>
        /// Worker-thread count seen on the previous allowed tick; it starts at 0, so the first tick
        /// can never report a sudden decrease.
        /// </summary>
        private int previousAvailableWorkerThreads;

        /// <summary>
        /// Throws AppVersionNotSet for a null, empty or whitespace appVersion before any service is
        /// registered or any field is set.
        /// </summary>
        protected Core(IAnalytics analytics, string appVersion, bool registerDependencies = true) {
            if (string.IsNullOrWhiteSpace(appVersion)) {
                throw new SharedCoreException(SharedCoreErrorCode.AppVersionNotSet);
            }
            this.Analytics = analytics;
            AppVersion = appVersion;
            this.timer = new Helpers.Timer();

            // Registration goes into the process-wide DependencyService, so passing false leaves
            // whatever registrations already exist in place.
            if (registerDependencies) {
                SharedEssentials.RegisterEssentials();
                DependencyService.Register<IDateTimeWrapper, DateTimeWrapper>();
                // The store-information singleton is chosen by platform: the Apple implementation
                // on iOS, the Google Play one on every other platform, both built from the app's
                // package name.
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS) {
                    DependencyService.RegisterSingleton<IStoreInformation>(new AppleAppStoreInformation(SharedEssentials.GetAppInfo.PackageName));
                }
                else {
                    DependencyService.RegisterSingleton<IStoreInformation>(new GooglePlayStoreInformation(SharedEssentials.GetAppInfo.PackageName));
                }
            }

            // The NFC manager is built on first access of NfcManager and captures this core's
            // Analytics, so it sees the value assigned above.
            this.lazyNfcManager = new System.Lazy<NfcManager>(() => {
                Logger.Info(DEBUG_TAG, "Creating NFC Manager...");
                return new NfcManager(this.Analytics);
            });

            // Replaces the list made by the property initializer with a fresh one of the same
            // size, before any request can be added.
            OngoingRequests = new ConcurrentObservableList<AbstractCancellableRequest>(10);
            Coreblockers = new CoreBlockersManager();
        }

        public bool CoreBusy { //Returns false if a heartbeat is allowed, or if connecting, switching connection, resolving state etc
            get { return this.OngoingRequests.Count > 0; }
        }

        public bool CoreTimerPaused { get; set; } = false; // Only to stop the core timer from executing! Null and void if backgrounder timer is running.

        public bool TimerIsCurrentlyTicking { get; private set; } = false;
        public IBaseSQLiteStorage BaseStorage { get; set; }
        public ISettingsManager Settings { get; set; }
        public IAnalytics Analytics { get; internal set; }

        /// <summary>
        /// Resolved from DependencyService on every access, so a registration made after
        /// construction is still picked up.
        /// </summary>
        public INativeImplementations NativeImplementations {
            get {
                return DependencyService.Get<INativeImplementations>();
            }
        }

        /// <summary>
        /// IConnectionStatusManager should always be accessed via the CoreConnection rather than through DependencyService, to ensure correct context on static-ness.
        /// </summary>
        public IConnectionStatusManager ConnectionStatus {
            get {
                return this.lazyConnectionStatusManager.Value;
            }
        }

        /// <summary>
        /// Created on first read of ConnectionStatus and then reused, so each Core owns one
        /// ConnectionStatusManager; Lazy's default mode lets only one thread run the factory.
        /// </summary>
        private readonly System.Lazy<IConnectionStatusManager> lazyConnectionStatusManager = new System.Lazy<IConnectionStatusManager>(() => {
            Logger.Debug(DEBUG_TAG, "Creating ConnectionStatus");
            return new ConnectionStatusManager();
        });

        public CoreBlockersManager Coreblockers { get; private set; }
        protected internal IdentifiableObject BaseResource { get; set; }
        private readonly System.Lazy<NfcManager> lazyNfcManager;

        public NfcManager NfcManager {
            get {
                return this.lazyNfcManager.Value;
            }
        }

        public delegate void CoreStatusUpdateDelegate(string message, bool showCancel, int progress);
        public delegate Task SystemMessageDelegate(SystemMessage message);
        /// <summary>
        /// Handlers return a Task so SendSystemMessage can await delivery.
        /// </summary>
        public event SystemMessageDelegate SystemMessage;
        public event CoreStatusUpdateDelegate CoreStatusUpdate;
        protected bool DisableTimer = false;

        /// <summary>
        /// The sender argument is ignored; only the message, cancel flag and progress reach
        /// subscribers, and the message is logged even when nobody subscribes.
        /// </summary>
        public void SetStatus(object sender, CoreStatusUpdateEventArgs statusUpdateEventArgs) {
            Logger.Debug(DEBUG_TAG, statusUpdateEventArgs.Message);
            CoreStatusUpdate?.Invoke(statusUpdateEventArgs.Message, statusUpdateEventArgs.CancelSupported, statusUpdateEventArgs.Progress);
        }

        public async Task SendSystemMessage(SystemMessage message) {
            Logger.Debug(DEBUG_TAG, "Sending system message");
            if (SystemMessage != null) {
                System.Delegate[] delegates = SystemMessage.GetInvocationList();
                if (delegates.Length > 1) {
                    Logger.Warn(DEBUG_TAG, "More than 1 SystemMessage Event delegate found, consider this a bug and add i to JIRA!");
                }

                // Invoking a multicast Task-returning delegate runs every handler but yields only
                // the last handler's Task, so only that one is awaited; hence the warning above
                // when more than one is subscribed.
                await SystemMessage(message);
            }
        }

        public virtual void ResetCore() {
        }

        public void DisposeCore() {
        }

        #region Core timer
        //This can be overritten by derived classes, as well as the TimerStartDelay and TimerTickInterval to change how often and with what delay they syncs/ticks.
        protected int TimerStartDelay = 10000;
        protected int TimerTickInterval = 5000;
        private readonly Helpers.Timer timer;

        public virtual void StartTimer() {
            Logger.Info(DEBUG_TAG, "Trying to start timer...");
            // Clears the overlap flag first, so a restart is not blocked by a tick left marked as
            // running; this happens even when DisableTimer keeps the timer from starting.
            TimerIsCurrentlyTicking = false;
            if (!this.DisableTimer) {
                Logger.Info(DEBUG_TAG, "Timer started!");
                // The null state object is what OnTimerTick later passes to TimerTicked as args;
                // TimerStartDelay is passed as the start delay and TimerTickInterval as the repeat
                // interval.
                this.timer.Start(OnTimerTick, null, TimerStartDelay, TimerTickInterval);
            }
        }

        /// <summary>
        /// Cancels and then disposes the helper timer instance that the constructor created.
        /// </summary>
        public virtual void StopTimer() {
            Logger.Info(DEBUG_TAG, "Stopping timer...");
            this.timer.Cancel();
            this.timer.Dispose();
        }

        /// <summary>
        /// Only sets the flag read by OnTimerTick; a tick already running is not interrupted.
        /// </summary>
        public void RequestTimerPause() {
            //Ask timer to pause!
            CoreTimerPaused = true;
        }

        public void RequestTimerResume() {
            //Ask timer to resume!
            CoreTimerPaused = false;
        }

        /// <summary>
        /// Callback for each timer interval. Checks run in a fixed order: tick already running,
        /// then CoreBusy, then paused. Any match returns without touching the flag, so only an
        /// allowed tick sets and later clears TimerIsCurrentlyTicking.
        /// </summary>
        private void OnTimerTick(object args) {
            //Should it execute the timerthing, or not? Timer might continue to tick if the singleTaskKiller is overridden, due to too large request or if a timout is missed. Then we don't want to overlap more Registrations onto the same request
            if (TimerIsCurrentlyTicking) {
                Logger.Debug(DEBUG_TAG, "Timer already working on a tick, skipping this one");
                return;
            }

            //Skip if something pretty important is going on, there should be another opportunity in a few seconds when this device is more in control
            if (this.CoreBusy) {
                Logger.Debug(DEBUG_TAG, "Core is really busy with something important, and should not do any timer tick this time.");
                return;
            }

            //Check if external request have called RequestTimerPause. Callee must then be responsible for calling RequestTimerResume.
            if (CoreTimerPaused) {
                Logger.Debug(DEBUG_TAG, "Core timer has been paused and should not do any timer tick this time.");
                return;
            }

            //Allowed to run the timer tick function!
            TimerIsCurrentlyTicking = true;

            //Check available worker threads to debug issue with SLS requests. To see if threads are being occupied by Timer Tasks.
            int availableWorkerThreads;
            int availableCompletionThreads;
            // Thread-pool sampling here is diagnostic only: its results feed logs and analytics
            // and never stop the tick.
            ThreadPool.GetAvailableThreads(out availableWorkerThreads, out availableCompletionThreads);
            int maxWorkerThreads;
            int maxCompletionPortThreads;
            ThreadPool.GetMaxThreads(out maxWorkerThreads, out maxCompletionPortThreads);

            // Example: 40 workers available last tick and 28 now gives a drop of 12, which is at
            // least 10 and raises the warning; a rise gives a negative drop and is ignored.
            if (previousAvailableWorkerThreads - availableWorkerThreads >= 10) {
                Logger.Warn(DEBUG_TAG, $"Sudden decrease of available threads! {previousAvailableWorkerThreads} --> {availableWorkerThreads} available threads.");
                Analytics.TrackEvent("Sudden decrease of available threads", new Dictionary<string, string>() {
                    { "Decrease in threads", (previousAvailableWorkerThreads - availableWorkerThreads).ToString() },
                    { "Max threads", maxWorkerThreads.ToString() }
                });
            }
            // Independent of the drop check, so one tick can report both events.
            if (availableWorkerThreads <= 5) {
                Logger.Warn(DEBUG_TAG, $"Very few available threads to use! {availableWorkerThreads} available threads.");
                Analytics.TrackEvent("Few available threads", new Dictionary<string, string>() {
                    { "Available threads", availableWorkerThreads.ToString() },
                    { "Max threads", maxWorkerThreads.ToString() }
                });
            }

            // Stored only on ticks that pass the guards above, so the comparison is always against
            // the last allowed tick.
            previousAvailableWorkerThreads = availableWorkerThreads;

            // A null result from the native layer skips the low-memory report, since the
            // comparison with true then fails.
            MemoryInformation memInfo = this.NativeImplementations.GetMemoryInfo();
            if (memInfo?.IsInLowMemoryMode == true) {
                //This would be a problem...
                Logger.Warn(DEBUG_TAG, "Low memory detected");
                this.Analytics.TrackEvent("Low memory detected");
            }


            // TimerTicked runs on the pool and this callback blocks until it ends. If TimerTicked
            // throws, the exception is logged and the flag is still cleared, so later ticks run.
            Task task = Task.Run(async () => {
                try {
                    await TimerTicked(args);
                }
                catch (Exception ex) {
                    Logger.Error(DEBUG_TAG, $"Unhandled exception in timer tick: {ex}", ex);
                }
                finally {
                    TimerIsCurrentlyTicking = false;
                }
                return;
            });
            // Blocking here holds this timer callback for the whole tick; TimerIsCurrentlyTicking
            // is what makes callbacks that fire meanwhile return early.
            Task.WaitAll(task);

        }

        protected abstract Task TimerTicked(object args);
        #endregion

        /// <summary>
        /// The returned Task completes when processing ends, and the response is discarded.
        /// </summary>
        public Task ProcessRequestAsBackgroundTask<T, R>(T request) where T : AbstractRequest<R> where R : AbstractResponse {
            Logger.Info(DEBUG_TAG, $"Process request as bakground {request}");
            // Requests that cancel all others are refused here with Aborted, before the request is
            // marked or started.
            if (request.ShouldCancelOtherRequests()) {
                throw new SharedCoreException(SharedCoreErrorCode.Aborted, "Singel requests is not allowed to run as background task");
            }

            // Sets the flag before the work is queued, so Process and anything reading it see the
            // background state from the start.
            request.IsProcessingInBackground = true;

            return Task.Run(async () => {
                await this.ProcessRequest<T, R>(request);
            });
        }

        /// <summary>
        /// Holds one event per caller waiting for a free slot, first in, first out; each finishing
        /// request releases at most one of them.
        /// </summary>
        readonly ConcurrentQueue<AutoResetEvent> requestsWaitEvents = new ConcurrentQueue<AutoResetEvent>();
        public async Task<R> ProcessRequest<T,R>(T request) where T : AbstractRequest<R> where R : AbstractResponse {
            Logger.Info(DEBUG_TAG, $"Process request {request}");

            // Set the executing core for this request, if it has not been set already.
            IAbstractCoreRequest abstractCoreRequest = request as IAbstractCoreRequest;
            // Only requests implementing IAbstractCoreRequest get a core, and a core already set
            // by an earlier caller is kept.
            if (abstractCoreRequest != null && !abstractCoreRequest.IsExecutingCoreSet()) {
                abstractCoreRequest.SetExecutingCore(this);
            }

            //Can we process the request right away, or will we exceed max OngoingRequests, if so, we must wait in line
            Logger.Debug(DEBUG_TAG, $"# ongoing requests pre processing: {OngoingRequests.Count}");
            Logger.Debug(DEBUG_TAG, $"Ongoing requests pre processing: {string.Concat(OngoingRequests.ToList().Select(o => o + "; "))}");
            Logger.Debug(DEBUG_TAG, $"Ongoing request capacity; {OngoingRequests.Capacity}");
            // Example: with Capacity 10 and 10 ongoing requests the eleventh caller waits in line;
            // with 9 ongoing it goes straight on.
            if (OngoingRequests.Count >= OngoingRequests.Capacity) {
                Logger.Debug(DEBUG_TAG, "We're full! Creating Semaphore and waiting in line");
                AutoResetEvent requestWaitEvent = new AutoResetEvent(false);
                requestsWaitEvents.Enqueue(requestWaitEvent);
                Stopwatch waitTime = Stopwatch.StartNew();
                // The blocking wait runs on a pool thread so this async method does not block its
                // caller's thread.
                var waitTimedOut = await Task.Run(() => {
                    Logger.Debug(DEBUG_TAG, "Entered wait...");
                    // waitTimedOut is true when 15 seconds pass without a Set; the request then
                    // proceeds anyway, so the list can briefly exceed its capacity.
                    return !requestWaitEvent.WaitOne(TimeSpan.FromSeconds(15));
                });
                waitTime.Stop();
                Logger.Debug(DEBUG_TAG, $"Wait is over, now it's our turn, waited {waitTime.ElapsedMilliseconds} ms, was it enough: {waitTimedOut}");
            }

            // An Aborted exception thrown here propagates before the request is added to
            // OngoingRequests, so it is never counted as ongoing.
            await ClearConflictingRequests<T, R>(request);

            Logger.Debug(DEBUG_TAG, $"Adding request {request} to ongoing list");
            // From this point the request counts toward CoreBusy and toward later callers'
            // capacity checks, and their conflict search can see it.
            this.OngoingRequests.Add(request);

            Exception thrownException = null;
            R response = default;
            try {
                int availableWorkerThreads;
                int availableCompletionThreads;
                ThreadPool.GetAvailableThreads(out availableWorkerThreads, out availableCompletionThreads);
                int maxWorkerThreads;
                int maxCompletionPortThreads;
                ThreadPool.GetMaxThreads(out maxWorkerThreads, out maxCompletionPortThreads);
                Logger.Info(DEBUG_TAG, $"Starting request {request}, checking available threads. {availableWorkerThreads}/{maxWorkerThreads} threads available.");
                // Exceptions are caught and kept rather than thrown at once, so the removal and
                // waiter release below always happen before the error reaches the caller.
                response = await request.Process();
            }
            catch (Exception ex) {
                Logger.Error(DEBUG_TAG, $"Unhandled exception when processing Request: {request.GetType()}  Ex: {ex}", ex);
                thrownException = ex;
            }

            Logger.Info(DEBUG_TAG, $"Process request ended {request}");
            // Frees the slot whether Process succeeded or threw.
            this.OngoingRequests.Remove(request);
            Logger.Debug(DEBUG_TAG, $"# ongoing requests post processing: {OngoingRequests.Count}");
            Logger.Debug(DEBUG_TAG, $"Ongoing requests post processing: {string.Concat(OngoingRequests.ToList().Select(o => o + "; "))}");
            //Is a request waiting in line? Then release the top event from the Queue, to unblock it.
            if (requestsWaitEvents.Count > 0) {
                Logger.Debug(DEBUG_TAG, "Found request waiting to proccess, dequeuing and releasing");
                // Count can change between the check and this call, so TryDequeue decides; a
                // waiter is released only when one is actually taken.
                if (requestsWaitEvents.TryDequeue(out AutoResetEvent requestWaitEvent)) {
                    requestWaitEvent.Set();
                }
            }


            // A caught exception is rethrown first; otherwise a non-null response is returned, and
            // a null response with no exception becomes an InvalidOperationException.
            if (thrownException != null) {
                throw thrownException;
            }
            else if (response != null) {
                return response;
            }
            else {
                //when the response is sometimes null but no exception is thrown!
                throw new InvalidOperationException("Invalid request, returning null response.");
            }

        }

        /// <summary>
        /// Decides which ongoing requests clash with the new one, then either aborts or cancels
        /// them all before the caller proceeds.
        /// </summary>
        private async Task ClearConflictingRequests<T, R>(T processingRequest) where T : AbstractRequest<R> where R : AbstractResponse {
            RequestDependency[] requestedDependencies = processingRequest.GetRequestDependencies();
            if (requestedDependencies.Length > 0) {
                Logger.Debug(DEBUG_TAG, $"Requested dependencies (n={requestedDependencies.Length})");
                Logger.Debug(DEBUG_TAG, string.Concat(requestedDependencies.Select(o => $"\n - {o}")));
            }
            // A request clashes when the new request cancels others, when it matches the requested
            // dependencies, or when it cancels others itself; requests already cancelled are
            // skipped. With no dependency match and no cancel-others flag on either side, nothing
            // matches.
            List<AbstractCancellableRequest> conflictingRequests = OngoingRequests.FindAll(req => {
                return (processingRequest.ShouldCancelOtherRequests() || req.HasRequestDependency(requestedDependencies) || req.ShouldCancelOtherRequests()) && req.HasBeenCancelled == false;
            });

            Logger.Debug(DEBUG_TAG, $"{conflictingRequests.Count} conflicting request found");
            Logger.Debug(DEBUG_TAG, string.Concat(conflictingRequests.Select(o => $"\nDependency clash with ongoing request {o}")));

            // The check for uncancellable requests runs before any cancellation, so an abort here
            // leaves every ongoing request untouched.
            List<AbstractCancellableRequest> uncancellableRequests = conflictingRequests.FindAll(req => {
                return !req.IsCancellable();
            });
            if (uncancellableRequests.Any()) {
                Logger.Debug(DEBUG_TAG, $"Un-cancellable conflicting request {uncancellableRequests.First()} found. Abort!");
                throw new SharedCoreException(SharedCoreErrorCode.Aborted, "Un-cancellable conflicting request");
            }

            //Cancel the ones we should cancel
            foreach (AbstractCancellableRequest conflictingRequest in conflictingRequests) {
                Logger.Debug(DEBUG_TAG, $"Ongoing request {conflictingRequest} is cancellable; kill it!");
                // Cancels run one at a time in list order; if one fails, the exception leaves
                // earlier ones already cancelled and later ones still running.
                bool cancelSuccessful = await conflictingRequest.CancelAsync();
                if (!cancelSuccessful) {
                    Logger.Debug(DEBUG_TAG, $"Cancel of ongoing request {conflictingRequest} failed. Abort");
                    throw new SharedCoreException(SharedCoreErrorCode.Aborted, "Failed cancelling ongoing request");
                }
                else {
                    Logger.Debug(DEBUG_TAG, $"Ongoing request {conflictingRequest} cancelled terminated. Proceeding");
                }
            }
        }

        public abstract bool IsCoreRegistered();
    }
}
