using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using static SharedCore.Logging.Logger;

namespace DalviDexPIAndroid.Integration.Helper
{
    public static class IntegrationHelper
    {
        private const string DEBUG_TAG = nameof(IntegrationHelper);

        //Mutex used to launch activity and only allow one attempt at time, if called from multiple places (Main Activity creation & initial service start attempt)
        //Was due to backgroundlaunch prompt and lack of startforegroundservice support for Android 8, but lends stability to certain scenarios in which Xamarin Forms is restarted.
        public static readonly SemaphoreSlim MainActivtyCreationMutex = new(1);
        /// <summary>
        /// Auto-reset: a single Set releases one waiter, and a Set with no waiter stays pending for
        /// the next wait.
        /// </summary>
        public static readonly AutoResetEvent InitializationActivityFinished = new AutoResetEvent(false);

        public static async Task WaitForMainActivityCreation()
        {
            await MainActivtyCreationMutex.WaitAsync();
            // Callers that enter after a completed creation skip the launch and return at once.
            if (!MainActivity.ApplicationCreated)
            {
                var intent = new Intent(Application.Context, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);

                // Waits up to 30 seconds for initialization; on timeout the app is still moved to
                // back and the mutex released.
                var timedOut = await Task.Run(() => !InitializationActivityFinished.WaitOne(TimeSpan.FromSeconds(30d)));
                Info(DEBUG_TAG, $"Initial launch and init-attempt completed, Timedout: {timedOut}");

                MainActivity.MoveToBack();
            }
            // An exception in the launch block would skip this release and block later callers.
            MainActivtyCreationMutex.Release();
        }

        public static void TriggerInitializationActivityFinished()
        {
            Info(DEBUG_TAG, $"InitializationActivityFinished finished!");
            InitializationActivityFinished.Set();
        }
    }
}
