// Stands in for the Android API (Mono.Android): Android.App.Application (the app's process-wide
// context) and ActivityManager (this machine's memory).
using System;

namespace Android.App
{
    public class Application : global::Android.Content.Context
    {
        static readonly Lazy<Application> application = new Lazy<Application>(() => new Application());

        internal Application()
        {
        }

        public static global::Android.Content.Context Context => application.Value;

        public override global::Android.Content.Context ApplicationContext => this;
    }

    public sealed class ActivityManager : Java.Lang.Object
    {
        internal ActivityManager()
        {
        }

        /// <summary>
        /// Fills the memory figures of this machine (or of the process's memory limit).
        /// </summary>
        public void GetMemoryInfo(MemoryInfo outInfo)
        {
            var info = GC.GetGCMemoryInfo();
            outInfo.TotalMem = info.TotalAvailableMemoryBytes;
            outInfo.AvailMem = Math.Max(0, info.TotalAvailableMemoryBytes - info.MemoryLoadBytes);
            outInfo.Threshold = Math.Max(0, info.TotalAvailableMemoryBytes - info.HighMemoryLoadThresholdBytes);
            outInfo.LowMemory = info.MemoryLoadBytes >= info.HighMemoryLoadThresholdBytes;
        }

        public class MemoryInfo : Java.Lang.Object
        {
            public long AvailMem { get; set; }

            public long TotalMem { get; set; }

            public long Threshold { get; set; }

            public bool LowMemory { get; set; }
        }
    }
}
