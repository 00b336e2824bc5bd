// Stands in for Xamarin.Forms.Forms of Forms' Android platform (Xamarin.Forms.Platform.Android):
// Init sets up Forms to run without a phone, with a headless Device.PlatformServices.
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static MainThreadDispatcher mainThread;
        static bool isInitialized;

        /// <summary>
        /// Android calls Forms.Init(activity, bundle) from the MainActivity; the Activity and Bundle
        /// stand-ins do not exist yet, so this overload takes no Android types. Sets
        /// Device.PlatformServices (runtime platform "Android", one main thread, timers, named
        /// sizes), Device.Info and the system resources that Application needs, and shows the
        /// pages' dialogs in HeadlessDialogs.
        /// </summary>
        public static void Init()
        {
            if (mainThread == null)
            {
                mainThread = new MainThreadDispatcher();
            }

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
