// Stands in for the Android API (Mono.Android): Android.App.Application (the app's process-wide
// context) and ActivityManager (this machine's memory).
using System;
using System.IO;
using System.Linq;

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
        /// Fills the memory figures of this machine (/proc/meminfo where there is one, else the
        /// runtime's view after its last collection).
        /// </summary>
        public void GetMemoryInfo(MemoryInfo outInfo)
        {
            var info = GC.GetGCMemoryInfo();
            var total = info.TotalAvailableMemoryBytes;
            var available = total - info.MemoryLoadBytes;
            const string meminfo = "/proc/meminfo";
            if (File.Exists(meminfo))
            {
                var values = File.ReadAllLines(meminfo)
                    .Select(line => line.Split(':'))
                    .Where(parts => parts.Length == 2)
                    .ToDictionary(parts => parts[0].Trim(), parts => long.TryParse(parts[1].Replace("kB", string.Empty).Trim(), out var kilobytes) ? kilobytes * 1024 : 0);
                if (values.TryGetValue("MemTotal", out var memTotal) && values.TryGetValue("MemAvailable", out var memAvailable))
                {
                    total = memTotal;
                    available = memAvailable;
                }
            }

            // The threshold comes from the runtime's high-memory-load limit: with that limit at
            // 90% of memory, it is 100 - 90 = 10% of the total. Android instead reports the
            // system's own low-memory threshold.
            var lowThreshold = total * (100 - info.HighMemoryLoadThresholdBytes * 100 / Math.Max(1, info.TotalAvailableMemoryBytes)) / 100;
            outInfo.TotalMem = total;
            outInfo.AvailMem = available;
            outInfo.Threshold = lowThreshold;
            outInfo.LowMemory = available <= lowThreshold;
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
