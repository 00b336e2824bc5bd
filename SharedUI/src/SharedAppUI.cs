/*
 * Application base that tracks lifecycle and login state, and shows system messages from Core as
 * dialogs one at a time. The Core.SystemMessage handler queues each message unless one of the same
 * Type is already queued, then ProcessMessageQueue drains the queue under a one-slot semaphore.
 * Before each dialog it waits in WaitUntilAppIsAwake on a ManualResetEvent that OnSleep resets and
 * OnStart or OnResume sets. The AppState setter runs login and logout hooks and raises
 * AppStateChangedEvent. The app token is cached statically, loaded from AppStorage when the cache
 * is empty or a reread is asked for, and can be overridden in memory with SetAppToken.
 */
using SharedCore;
using SharedCore.Logging;
using SharedCore.Response;
using SharedResources.Resources;
using SharedUI.Navigation;
using SharedUI.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using static SharedCore.Core;
using static SharedResources.Resources.SharedResource;
using SharedResources.Styles;
using SharedCore.Localize;
using SharedCore.Helpers;

namespace SharedUI
{
    public abstract class SharedAppUI : BaseAppUI
    {
        /// <summary>
        /// The base constructor runs first, so the static Core is already set when this body
        /// subscribes to its messages.
        /// </summary>
        protected SharedAppUI(Core core) : base(core)
        {
            // One slot: only one ProcessMessageQueue pass can show dialogs at a time, and other
            // passes wait their turn.
            MessageQueueMutex = new SemaphoreSlim(1);
            SystemMessageQueue = new List<SystemMessage>();

            Core.SystemMessage += SharedAppUI_SystemMessage;

            // A culture failure is only logged, so construction continues and the handler above
            // stays subscribed.
            try
            {
                // Applies the device culture both to the platform service and to SharedResource,
                // so resource strings follow the phone language.
                var ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                DependencyService.Get<ILocalize>().SetCurrentCultureInfo(ci);
                SharedResource.Culture = ci;
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Unable to set culture, check phone language settings. Ex: {ex}", ex);
            }
        }

        public static IDisposable ActiveActionSheet { get; set; }

        private const string DEBUG_TAG = "SharedAppUI";

        /// <summary>
        /// Starts signaled, so waiters pass straight through until OnSleep first resets it.
        /// </summary>
        internal readonly ManualResetEvent WaitIfInSleep = new ManualResetEvent(true);
        private readonly SemaphoreSlim MessageQueueMutex;
        private readonly List<SystemMessage> SystemMessageQueue;

        public bool IsSleeping { get; private set; }
        public DateTime EnteredSleep { get; private set; }
        public DateTime ExitedSleep { get; private set; }

        /// <summary>
        /// Throws InvalidCastException if the running Application is not a SharedAppUI.
        /// </summary>
        public static new SharedAppUI Current => (SharedAppUI)Application.Current;
        internal static new Core Core => BaseAppUI.Core;
        public INavigationService NavigationService => DependencyService.Get<INavigationService>();

        /// <summary>
        /// An empty value means not loaded yet, so the next AppToken call reads it from AppStorage.
        /// </summary>
        private static string appToken = string.Empty;

        public SharedFlyoutPage FlyoutPage { get; protected set; }

        public abstract Task NfcIconTapped();

        public event EventHandler<AppState> AppStateChangedEvent;

        private AppState appState;

        public AppState AppState
        {
            get => appState;
            set
            {
                // Only a real change logs, runs the hooks and raises the event. Assigning the
                // current value does nothing.
                if (appState != value)
                {
                    Logger.Info(DEBUG_TAG, $"App state changed from: {appState.ToString()}, to: {value.ToString()}", nameof(AppState));
                    appState = value;
                    if (appState == AppState.LoggedIn)
                    {
                        // The hooks are started without being awaited, so the setter returns
                        // before they finish.
                        Core.SpecialFeatures.OnLoginWelcome().ForgetOrThrow(nameof(AppState));
                    }
                    else if (appState == AppState.LoggedOut)
                    {
                        Core.SpecialFeatures.OnLogoutGoodBye().ForgetOrThrow(nameof(AppState));
                    }

                    // Raised after the field is updated, so handlers that read AppState see the
                    // new value.
                    AppStateChangedEvent?.Invoke(this, appState);
                }
            }
        }

        /// <summary>
        /// Global application token
        /// </summary>
        public static async Task<string> AppToken(bool reRead = false) => string.IsNullOrEmpty(appToken) || reRead ? appToken = await AppStorage.LoadToken() : appToken;

        /// <summary>
        /// The blocking WaitOne runs on a thread-pool thread, so the caller awaits instead of
        /// blocking its own thread. A 100 ms pause follows the signal.
        /// </summary>
        public static async Task WaitUntilAppIsAwake()
        {
            Logger.Info(DEBUG_TAG, "BeforeWaitUntilAppIsAwake", nameof(WaitUntilAppIsAwake));
            await Task.Run(async () =>
            {
                Logger.Info(DEBUG_TAG, "Waiting for signaled ManualResetEvent, incase App is in backgound", nameof(WaitUntilAppIsAwake));
                Current.WaitIfInSleep.WaitOne();
                await Task.Delay(100);
                Logger.Info(DEBUG_TAG, "Event has been/was signaled, continuing... ", nameof(WaitUntilAppIsAwake));
                return true;
            });
        }


        /// <summary>
        /// Changes only the in-memory cache and never writes AppStorage. A later AppToken(true)
        /// replaces it with the stored token.
        /// </summary>
        public static void SetAppToken(string partnersToken) => appToken = partnersToken;

        #region SystemMessage Events

        /// <summary>
        /// A message whose Type is already queued is dropped and only logged, even if its text or
        /// callback differ.
        /// </summary>
        private async Task SharedAppUI_SystemMessage(SystemMessage message)
        {
            bool isNew;
            // The list is locked here and everywhere else, because this handler, background passes
            // and QueuedMessageCount can run on different threads.
            lock (SystemMessageQueue)
            {
                isNew = !SystemMessageQueue.Exists(m => m.Type == message.Type);
                if (isNew)
                {
                    SystemMessageQueue.Add(message);
                }
            }
            if (isNew)
            {
                // For a blocking message the returned task completes only after this call's queue
                // pass ends, which includes the user's answer.
                if (message.IsBlockingMessage)
                {
                    await ProcessMessageQueue();
                }
            }
            else
            {
                Logger.Debug(DEBUG_TAG, $"MessageType {message.Type} already exists in queue, skipping adding...", nameof(SharedAppUI_SystemMessage));
            }
            // A background pass is started every time. If another pass holds the semaphore, this
            // one waits and then finds the queue empty or holding newer messages.
            Task.Run(ProcessMessageQueue).ForgetOrThrow(nameof(SharedAppUI_SystemMessage));
        }

        private async Task ProcessMessageQueue()
        {
            await MessageQueueMutex.WaitAsync();
            try
            {
                // The count is rechecked on each loop, so messages queued while a dialog is open
                // are shown in the same pass.
                while (QueuedMessageCount() > 0)
                {
                    await WaitUntilAppIsAwake();
                    SystemMessage message;
                    lock (SystemMessageQueue)
                    {
                        // The head is only peeked, not removed. While its dialog is open, new
                        // messages of the same Type are still rejected as duplicates.
                        message = SystemMessageQueue.FirstOrDefault();
                    }
                    // For plain messages, OnAgreement runs only when the user confirms, and always
                    // with true. For yes/no questions it runs with the answer, true or false.
                    if (!message.IsYesNoQuestion)
                    {
                        var result = await NavigationService.AskQuestion(NavigationService.CurrentPage, message.Title, message.Content, SharedResource.ButtonOk, ButtonCancel);
                        if (result)
                        {
                            message.OnAgreement?.Invoke(true);
                        }
                    }
                    else
                    {
                        var result = await NavigationService.AskQuestion(NavigationService.CurrentPage, message.Title, message.Content, SharedResource.ButtonOk, ButtonCancel);
                        message.OnAgreement?.Invoke(result);
                    }
                    // Removal happens after the callback, so the message stays at the head until
                    // it has been handled.
                    lock (SystemMessageQueue)
                    {
                        SystemMessageQueue.Remove(message);
                    }
                }
            }
            finally
            {
                // Released in finally, so an exception from a dialog or callback does not block
                // later passes.
                MessageQueueMutex.Release();
            }
        }

        private int QueuedMessageCount()
        {
            lock (SystemMessageQueue)
            {
                return SystemMessageQueue.Count;
            }
        }
        #endregion SystemMessage Events

        #region Events

        /// <summary>
        /// Handle when your app starts
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            Logger.Debug(DEBUG_TAG, "App is Starting, setting Wait-event to SIGNALED", nameof(OnStart));
            // Unlike OnResume, startup leaves ExitedSleep unchanged.
            IsSleeping = false;
            // Releases any queue pass waiting in WaitUntilAppIsAwake.
            WaitIfInSleep.Set();
        }

        /// <summary>
        /// Handle when your app resumes
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            Logger.Info(DEBUG_TAG, "App is resuming, setting Wait-event to SIGNALED", nameof(OnResume));
            IsSleeping = false;
            // Together with EnteredSleep, this lets callers work out how long the app was in the
            // background.
            ExitedSleep = DateTime.Now;
            WaitIfInSleep.Set();
        }

        /// <summary>
        /// Handle when your app sleeps
        /// </summary>
        protected override void OnSleep()
        {
            base.OnSleep();
            Logger.Info(DEBUG_TAG, "App is sleeping, setting Wait-event to NOT SIGNALED ", nameof(OnSleep));
            IsSleeping = true;
            EnteredSleep = DateTime.Now;
            // From here on, WaitUntilAppIsAwake and the message queue block until OnStart or
            // OnResume sets the event again.
            WaitIfInSleep.Reset();
        }

        #endregion Events
    }
}
