/*
 * Runs a callback on the thread pool after an initial delay, then repeatedly with a fixed pause
 * after each run finishes, until cancelled. Start launches the loop as a continuation of the
 * initial delay. Cancel and Dispose signal that loop through a token source. The loop records its
 * progress in CurrentTimerStatus.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SharedCore.Logging;

namespace SharedCore.Helpers
{
    public sealed class Timer : IDisposable
    {
        private const string DEBUG_TAG = nameof(Timer);
        private CancellationTokenSource cancellationTokenSource;

        public Timer()
        {
            Logger.Info(DEBUG_TAG, "Timer created");
        }

        public Timer(TimerCallback callback, object state, int initialDelayMillis, int periodMillis)
        {
            Logger.Info(DEBUG_TAG, "Timer created");
            Start(callback, state, initialDelayMillis, periodMillis);
        }

        public enum TimerStatus
        {
            Stopped,
            Stopping,
            Starting,
            Started
        }

        /// <summary>
        /// Gets or sets status of the timer thread
        /// </summary>
        public TimerStatus CurrentTimerStatus { get; private set; }

        /// <summary>
        /// Start WorkerTimer
        /// </summary>
        public void Start(TimerCallback callback, object state, int initialDelayMillis, int periodMillis)
        {
            // Start is ignored while a loop is starting or running. After Cancel the status is
            // Stopping, so a new Start is accepted and creates a new loop while the old one may
            // still be finishing its current pass.
            if (CurrentTimerStatus == TimerStatus.Starting ||
                CurrentTimerStatus == TimerStatus.Started)
                return;

            Logger.Info(DEBUG_TAG, "Timer starting...");

            CurrentTimerStatus = TimerStatus.Starting;
            // Kept in a local so the running loop keeps watching its own token even after a later
            // Start replaces the field.
            var loopTokenSource = new CancellationTokenSource();
            cancellationTokenSource = loopTokenSource;

            (Task.Delay(initialDelayMillis)).ContinueWith(async (t, s) =>
            {
                var timerObjects = (Tuple<TimerCallback, object>)s;
                while (true)
                {
                    // The token is checked only between passes. A cancel during the callback lets
                    // it finish and still waits one period, so stopping can take up to one
                    // callback plus one period.
                    if (loopTokenSource.IsCancellationRequested)
                        break;

                    try
                    {
                        CurrentTimerStatus = TimerStatus.Started;

                        await Task.Run(() =>
                        {
                            // Item1 is the callback and Item2 its state, both carried in through
                            // the continuation's state argument.
                            timerObjects.Item1(timerObjects.Item2);
                        });

                        // The delay starts after the callback finishes, so the time between starts
                        // is the period plus the callback's run time.
                        await Task.Delay(periodMillis);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(DEBUG_TAG, $"Exception in TimerTick throwing: {e}", e);

                        CurrentTimerStatus = TimerStatus.Stopped;
                        // Rethrowing faults the task produced by the async lambda. Nothing here
                        // awaits that task, so the loop just ends with status Stopped.
                        throw;
                    }
                }

                CurrentTimerStatus = TimerStatus.Stopped;

            }, Tuple.Create(callback, state), CancellationToken.None,
    TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted,
    TaskScheduler.Default);
        }

        /// <summary>
        /// Cancel the WorkerTimer if currently running
        /// </summary>
        public void Cancel()
        {
            if (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
            {
                cancellationTokenSource.Cancel();
                // Only marks Stopping; the loop sets Stopped once it sees the token at its next
                // check.
                CurrentTimerStatus = TimerStatus.Stopping;
            }
        }

        public void Dispose()
        {
            Cancel();
        }
    }
}
