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

        public sealed class WakeLock : Java.Lang.Object
        {
            readonly string tag;
            bool referenceCounted = true;
            int count;

            internal WakeLock(string tag)
            {
                this.tag = tag;
            }

            public bool IsHeld
            {
                get
                {
                    lock (this)
                    {
                        return count > 0;
                    }
                }
            }

            public void SetReferenceCounted(bool value)
            {
                lock (this)
                {
                    referenceCounted = value;
                }
            }

            public void Acquire()
            {
                lock (this)
                {
                    count = referenceCounted ? count + 1 : 1;
                }
            }

            public void Release()
            {
                lock (this)
                {
                    if (referenceCounted && count == 0)
                    {
                        throw new InvalidOperationException("WakeLock under-locked " + tag);
                    }
                    count = referenceCounted ? count - 1 : 0;
                }
            }
        }
    }
}
