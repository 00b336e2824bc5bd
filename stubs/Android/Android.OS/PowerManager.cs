// Stands in for the Android API (Mono.Android): Android.OS.PowerManager and its wake locks. This
// machine has no battery: never idle or saving power, its screen on, partial wake locks held and
// released as asked.
using System;

namespace Android.OS
{
    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1
    }

    public sealed class PowerManager : Java.Lang.Object
    {
        internal PowerManager()
        {
        }

        public bool IsDeviceIdleMode => false;

        public bool IsPowerSaveMode => false;

        public bool IsInteractive => true;

        public bool IsSustainedPerformanceModeSupported => false;

        public bool IsIgnoringBatteryOptimizations(string packageName)
        {
            return true;
        }

        public bool IsWakeLockLevelSupported(WakeLockFlags level)
        {
            return level == WakeLockFlags.Partial;
        }

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag)
        {
            return new WakeLock(tag);
        }

        public sealed class WakeLock : global::Stubs.Android.HeldLock
        {
            internal WakeLock(string tag) : base(tag)
            {
            }
        }
    }
}
