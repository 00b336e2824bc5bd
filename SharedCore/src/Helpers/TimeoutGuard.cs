using System;

namespace SharedCore.Helpers
{
    public class TimeoutGuard
    {
        private readonly TimeSpan initialTimeout;
        private double RemainingSeconds;
        private DateTime LastReportStamp;
        private bool Timedout;

        /// <summary>
        /// The timeout starts counting down from construction.
        /// </summary>
        public TimeoutGuard(TimeSpan timespan)
        {
            initialTimeout = timespan;
            Reinitialize();
        }

        /// <summary>
        /// This is the only way to clear a reached timeout.
        /// </summary>
        public void Reinitialize()
        {
            RemainingSeconds = initialTimeout.TotalSeconds;
            LastReportStamp = DateTime.Now;
            Timedout = false;
        }

        /// <summary>
        /// This method will measure the time passed since the last time it was called
        /// and subtract this time from RemainingSeconds to keep track of the time to see if it has timed out or not.
        /// </summary>
        public bool HasTimedout()
        {
            // Once timed out, the guard stays timed out until Reinitialize is called.
            if (Timedout)
                return true;

            // update remaining time in this operation
            var time = DateTime.Now;
            var elapsedSinceLastReportStamp = time.Subtract(LastReportStamp);
            RemainingSeconds -= elapsedSinceLastReportStamp.TotalSeconds;

            if (RemainingSeconds <= 0)
                Timedout = true;

            // reset stamp
            LastReportStamp = DateTime.Now;
            return Timedout;
        }

        /// <summary>
        /// Retrieves the remaining time before the guard gets timedout.
        /// This method is an estimation and can not be accurately used to determine the time before a Timeout Exception is thrown.
        /// This method will update the remaining timespan and check if it's already Timedout.
        /// </summary>
        /// <returns>Remaining <see cref="TimeSpan"/> before the guard gets Timedout.</returns>
        public TimeSpan RemainingUntilTimeout()
        {
            // This call deducts the elapsed time as a side effect, the same as calling HasTimedout
            // directly.
            if (!HasTimedout())
            {
                var time = DateTime.Now.AddSeconds(RemainingSeconds);

                return time.Subtract(DateTime.Now);
            }
            else
            {
                return TimeSpan.Zero;
            }
        }
    }
}
