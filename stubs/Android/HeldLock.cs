// Stands in for what the Android API's (Mono.Android) PowerManager.WakeLock and WifiManager.WifiLock
// share: a lock held and released as asked, counted per Acquire unless SetReferenceCounted(false).
using System;

namespace Stubs.Android
{
    public abstract class HeldLock : Java.Lang.Object
    {
        readonly string tag;
        bool referenceCounted = true;
        int count;

        internal HeldLock(string tag)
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
                    // An under-locked release throws InvalidOperationException in this stub,
                    // whereas Android's wake and Wi-Fi locks throw Java.Lang.RuntimeException.
                    throw new InvalidOperationException(GetType().Name + " under-locked " + tag);
                }
                count = referenceCounted ? count - 1 : 0;
            }
        }
    }
}
