// Stands in for Xamarin.Forms.Forms of Forms' Android platform (Xamarin.Forms.Platform.Android):
// Init sets up Forms to run without a phone, with a headless Device.PlatformServices.
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static bool isInitialized;

        /// <summary>
        /// As Forms.Init(activity, bundle) on the phone, called from the MainActivity.
        /// </summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Init();
        }

        /// <summary>
        /// Sets Device.PlatformServices (runtime platform "Android", the main looper's thread as the
        /// main thread, timers, named sizes), Device.Info and the system resources that Application
        /// needs, and shows the pages' dialogs in HeadlessDialogs.
        /// </summary>
        public static void Init()
        {
            var mainThread = global::Android.OS.Looper.MainLooper.Dispatcher;

            Device.PlatformServices = new HeadlessPlatformServices(mainThread);
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            // The animation ticker is created anew from the platform services on first use.
            Ticker.SetDefault(null);

            if (!isInitialized)
            {
                DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
                HeadlessDialogs.Subscribe();
            }

            isInitialized = true;
        }
    }
}
