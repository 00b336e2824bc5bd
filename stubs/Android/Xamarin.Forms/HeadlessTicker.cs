// Stands in for AndroidTicker of Forms' Android platform: drives Forms animations (TranslateTo,
// FadeTo, Animate) with a 16 ms tick on the main thread instead of Android's ValueAnimator.
using System.Threading;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class HeadlessTicker : Ticker
    {
        const int FrameMilliseconds = 16;

        readonly MainThreadDispatcher mainThread;
        readonly object timerLock = new object();
        Timer timer;
        int tickPending;

        public HeadlessTicker(MainThreadDispatcher mainThread)
        {
            this.mainThread = mainThread;
        }

        protected override void EnableTimer()
        {
            lock (timerLock)
            {
                if (timer == null)
                {
                    timer = new Timer(_ => Tick(), null, FrameMilliseconds, FrameMilliseconds);
                }
            }
        }

        protected override void DisableTimer()
        {
            lock (timerLock)
            {
                timer?.Dispose();
                timer = null;
            }
        }

        void Tick()
        {
            // One frame at a time: a tick is skipped while the previous one still waits on the
            // main thread.
            if (Interlocked.Exchange(ref tickPending, 1) == 1)
            {
                return;
            }

            mainThread.Post(() =>
            {
                Interlocked.Exchange(ref tickPending, 0);
                SendSignals();
            });
        }
    }
}
