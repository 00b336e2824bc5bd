/*
 * Defines the lifecycle every session runs through: Run calls Setup in a retry loop, then Execute,
 * then Cleanup, reporting progress through events and analytics. Subclasses override Setup,
 * Execute and Cleanup while calling the base versions, and supply the setup-progress and
 * setup-failure status messages. Cancel only sets a flag, which Run checks before setup, between
 * attempts and before execution. Cleanup ends with Dispose, which detaches most event handlers.
 * Setup failure and execution errors are rethrown only after Cleanup has run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using SharedCore;
using SharedCore.Analytics;
using static SharedCore.Device.SharedEssentials;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Settings;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// Carries a lock report from CreateLockReport to OnLockReportCreated subscribers.
    /// </summary>
    internal class LockReportCreatedEventArgs : EventArgs
    {
        public LockReportCreatedEventArgs(LockReport report)
        {
            Report = report;
        }

        public LockReport Report { get; }
    }

    internal abstract class AbstractSession : IDisposable
    {
        protected readonly ISettingsManager settingsManager;
        protected readonly IAnalytics analyticsManager;

        /// <summary>
        /// Run calls this before the first attempt with isRetry false, and before each later
        /// attempt with isRetry true and the number of attempts still left.
        /// </summary>
        internal abstract void SetSettingsUpStatus(bool isRetry, int nbrOfAttemptsLeft);

        /// <summary>
        /// Run calls this once all attempts have failed without cancellation, after
        /// OnSetupComplete(Failed) and before Cleanup.
        /// </summary>
        internal abstract void SetSetupFailedStatus();

        public event Action OnSettingUp;

        public event Action<ConnectionResult> OnSetupComplete;

        public event Action OnCleaningUp;

        public event Action OnCancelled;

        public event EventHandler<CoreStatusUpdateEventArgs> OnSessionStatusUpdate;

        public event EventHandler<LockReportCreatedEventArgs> OnLockReportCreated;

        /// <summary>
        /// Indicates whether we're cancelled or not...
        /// </summary>
        internal bool IsCancelled { get; set; } = false;

        /// <summary>
        /// Internal Session Result type.
        /// </summary>
        protected SessionResult Result { get; set; } = SessionResult.Unknown;

        /// <summary>
        /// Determines the timeout for each setup attempt.
        /// </summary>
        internal virtual TimeSpan SetupAttemptTimeout { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Determines the number of times we try to setup this session before signalling failure.
        /// </summary>
        internal virtual int NbrOfSetupAttempts { get; set; } = 3;

        protected readonly string DEBUG_TAG = "AbstractSession";


        // --- CONSTRUCTION ---------------
        protected AbstractSession(ISettingsManager settings, IAnalytics analytics)
        {
            settingsManager = settings;
            analyticsManager = analytics;
        }

        /// <summary>
        /// Clears four of the events; OnSessionStatusUpdate and OnLockReportCreated keep their
        /// handlers. The lock session override calls this first and then clears its own event.
        /// </summary>
        public virtual void Dispose()
        {
            Logger.Debug(DEBUG_TAG, "Dispsose");
            OnSettingUp = null;
            OnSetupComplete = null;
            OnCleaningUp = null;
            OnCancelled = null;
        }

        /// <summary>
        /// When callers pass only a status text, progress defaults to -1 and cancelSupported to
        /// false.
        /// </summary>
        protected void UpdateSessionStatus(String status, Boolean cancelSupported = false, Int32 progress = -1)
        {
            OnSessionStatusUpdate?.Invoke(this, new CoreStatusUpdateEventArgs(status, cancelSupported, progress));
        }

        protected void CreateLockReport(LockReport report)
        {
            OnLockReportCreated?.Invoke(this, new LockReportCreatedEventArgs(report));
        }

        public async Task Run()
        {
            Logger.Debug(DEBUG_TAG, "Running!");
            // Times the whole setup phase, including all retries, for the analytics events below.
            var connectionStopwatch = Stopwatch.StartNew();

            if (!IsCancelled)
            {
                // Each loop pass uses up one attempt before calling Setup. With the default of 3,
                // the status calls are (false, 3) before the loop, then (true, 2) and (true, 1)
                // after the first two failures, and none after the last.
                Int32 numberOfSetupAttemptsLeft = NbrOfSetupAttempts;
                Boolean setupSuccessful = false;
                DigitalKeyException caughtException = null;

                // Report state: Setting up...
                OnSettingUp?.Invoke();
                SetSettingsUpStatus(false, numberOfSetupAttemptsLeft);

                // Try to setup a number of times - until we've used up all setup attempts
                while ((numberOfSetupAttemptsLeft > 0) && !setupSuccessful && !IsCancelled)
                {
                    Logger.Info(DEBUG_TAG, "Setting up session!");

                    numberOfSetupAttemptsLeft--;

                    try
                    {
                        // An exception from Setup counts as a failed attempt. Only the most recent
                        // one is kept, wrapped as BluetoothConnectionFailed, and a later attempt
                        // that just returns false does not clear it.
                        setupSuccessful = await Setup();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(DEBUG_TAG, string.Format("Failed setting up session... {0} ", ex), ex);
                        caughtException = new DigitalKeyException(DigitalKeyErrorCode.BluetoothConnectionFailed, "Session Setup failed: " + ex.Message, ex);
                    }

                    // Did setup succeed? If not - notify that we're about to retry - IF we have retries left
                    if (!setupSuccessful)
                    {
                        Logger.Info(DEBUG_TAG, "Session NOT setup (yet) ... there are " + numberOfSetupAttemptsLeft.ToString() + " attempts/retries left");

                        // No retry status is shown after the final attempt or once the session is
                        // cancelled.
                        if ((numberOfSetupAttemptsLeft > 0) && !IsCancelled)
                        {
                            SetSettingsUpStatus(true, numberOfSetupAttemptsLeft);
                        }
                    }
                }

                connectionStopwatch.Stop();

                // Did we actually fail to setup this session?
                if (!setupSuccessful && !IsCancelled)
                {
                    // Reports failures where all attempts together took under five seconds, in
                    // addition to the general failure event that follows.
                    if ((numberOfSetupAttemptsLeft == 0) && (connectionStopwatch.ElapsedMilliseconds < 5000))
                    {
                        analyticsManager.TrackEvent("Bluetooth connection failed too fast (< 5000 ms)",
                          new Dictionary<string, string> {
                            { "SetupAttempsLeft", numberOfSetupAttemptsLeft.ToString() },
                            { "SessionType", GetType().ToString()},
                            { "ConnectionTimeTaken", TimeCounterHelper.GetTimeCategory(connectionStopwatch.Elapsed.TotalSeconds) },
                            { "DeviceInformation", $"{GetDeviceInfo.Manufacturer} - {GetDeviceInfo.Model} - {GetDeviceInfo.VersionString}" }
                          });
                    }

                    analyticsManager.TrackEvent("Bluetooth connection failed",
                        new Dictionary<string, string> {
                            { "SetupAttempsLeft", numberOfSetupAttemptsLeft.ToString() },
                            { "SessionType", GetType().ToString()},
                            { "ConnectionTimeTaken", TimeCounterHelper.GetTimeCategory(connectionStopwatch.Elapsed.TotalSeconds) },
                            { "DeviceInformation", $"{GetDeviceInfo.Manufacturer} - {GetDeviceInfo.Model} - {GetDeviceInfo.VersionString}" }
                        });

                    Logger.Warn(DEBUG_TAG, "Session setup failed -- abort!", null);

                    OnSetupComplete?.Invoke(ConnectionResult.Failed);
                    SetSetupFailedStatus();

                    // Cleanup runs before the throw, so the communicator is released even though
                    // the caller gets an exception. The inner exception is null when every attempt
                    // simply returned false.
                    await Cleanup(SessionCleanupBehaviour.Gracefully);

                    throw new DigitalKeyException(DigitalKeyErrorCode.BluetoothConnectionFailed, caughtException);
                }
                else if (IsCancelled)
                {
                    // Cancellation wins even if Setup succeeded before Cancel was called, so the
                    // result is Canceled and Execute is skipped below.
                    OnSetupComplete?.Invoke(ConnectionResult.Canceled);
                    analyticsManager.TrackEvent("Bluetooth connection cancelled",
                        new Dictionary<string, string> {
                            { "SetupAttempsLeft", numberOfSetupAttemptsLeft.ToString() },
                            { "SessionType", GetType().ToString()},
                            { "ConnectionTimeTaken", TimeCounterHelper.GetTimeCategory(connectionStopwatch.Elapsed.TotalSeconds) },
                            { "DeviceInformation", $"{GetDeviceInfo.Manufacturer} - {GetDeviceInfo.Model} - {GetDeviceInfo.VersionString}" }
                        });
                }
                else
                {
                    OnSetupComplete?.Invoke(ConnectionResult.Successfull);
                    analyticsManager.TrackEvent("Bluetooth connection successfull",
                        new Dictionary<string, string> {
                            { "SetupAttempsLeft", numberOfSetupAttemptsLeft.ToString() },
                            { "SessionType", GetType().ToString()},
                            { "ConnectionTimeTaken", TimeCounterHelper.GetTimeCategory(connectionStopwatch.Elapsed.TotalSeconds) },
                            { "DeviceInformation", $"{GetDeviceInfo.Manufacturer} - {GetDeviceInfo.Model} - {GetDeviceInfo.VersionString}" }
                        });
                }
            }
            else
            {
                // Returning here skips both Setup and Cleanup, so all event handlers stay
                // attached.
                Logger.Debug(DEBUG_TAG, "Cancelled before we even got started!");
                return;
            }

            // A session cancelled during setup takes the else branch below and is only cleaned up;
            // Execute does not run.
            if (!IsCancelled)
            {
                AbstractException caughtException = null;

                try
                {
                    Logger.Debug(DEBUG_TAG, "Kicking execution of session");

                    // Result is set only when Execute returns. If Execute throws, Result stays
                    // Unknown and Cleanup does not show the Finalizing status.
                    var success = await Execute();
                    if (success)
                    {
                        Result = SessionResult.Successful;
                    }
                    else
                    {
                        Result = SessionResult.Failed;
                    }
                }
                catch (DigitalKeyException ex)
                {
                    Logger.Error(DEBUG_TAG, string.Format("DALVIDEX exception during execution of session. Code: {0} Minor: {1} Message: {2}", ex.ErrorCode, ex.MinorErrorCode, ex), ex);
                    // Domain exceptions are kept as they are and rethrown after Cleanup.
                    caughtException = ex;
                }
                catch (SharedCoreException scex)
                {
                    Logger.Error(DEBUG_TAG, string.Format("Shared core exception during execution of session. Code: {0} Minor: {1} Message: {2}", scex.ErrorCode, scex.MinorErrorCode, scex), scex);

                    // Ignore [Cancelled] errors ... if we got one we're already in a cancel session
                    if (scex.GetEnumErrorCode() == SharedCoreErrorCode.Cancelled && IsCancelled)
                    {
                        Logger.Debug(DEBUG_TAG, "...ignored as we're cancelled AND got a 'cancelled' exception...");
                    }
                    else
                    {
                        caughtException = scex;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(DEBUG_TAG, string.Format("Unhandled Exception during execution of session. Ex: {0}", ex), ex);
                    // Any other exception is wrapped as an Unknown DigitalKeyException, with the
                    // original kept as the inner exception.
                    caughtException = new DigitalKeyException(DigitalKeyErrorCode.Unknown, "Session execution failed: " + ex.Message, ex);
                }

                Logger.Debug(DEBUG_TAG, "Cleaning up session");
                // Cleanup runs on every execution path before any caught error is rethrown.
                await Cleanup(SessionCleanupBehaviour.Gracefully);

                if (caughtException != null) throw caughtException;
            }
            else
            {
                Logger.Debug(DEBUG_TAG, "Cancelled while setting up - time to clean up");
                await Cleanup(SessionCleanupBehaviour.Gracefully);
            }
        }

        /// <summary>
        /// Determines if we're cancellable or not...
        /// </summary>
        public virtual Boolean IsCancellable()
        {
            // An override that returns false makes Cancel leave IsCancelled unchanged and return
            // false.
            return true;
        }

        /// <summary>
        /// Cancel session. Cancellation request is not necessarily honoured - can vary depending on session type.
        /// </summary>
        /// <returns>true if session supports cancellation</returns>
        public virtual Boolean Cancel()
        {
            Logger.Debug(DEBUG_TAG, "Cancel session requested");

            if (IsCancellable())
            {
                // Only flags the session. The running step is not interrupted; Run notices the
                // flag at its next check.
                IsCancelled = true;

                OnCancelled?.Invoke();

                return true;
            }

            Logger.Debug(DEBUG_TAG, "Cancel ignored -- we've passed the point of no return");

            return false;
        }

        /// <summary>
        /// Setup everything before execution.
        /// </summary>
        /// <returns></returns>
        protected virtual Task<Boolean> Setup()
        {
            Logger.Debug(DEBUG_TAG, $"Setting up session using timeout: {SetupAttemptTimeout}");

            // The base step succeeds unless the session is already cancelled; the communicator
            // session runs this first and connects only on true.
            return Task.FromResult(!IsCancelled);
        }

        /// <summary>
        /// Execute the session
        /// </summary>
        /// <returns>Task</returns>
        protected virtual Task<Boolean> Execute()
        {
            return Task.FromResult(!IsCancelled);
        }

        /// <summary>
        /// Cleanup after execution
        /// </summary>
        /// <returns>Task</returns>
        protected virtual Task<Boolean> Cleanup(SessionCleanupBehaviour behaviour = SessionCleanupBehaviour.Gracefully)
        {
            Logger.Debug(DEBUG_TAG, $"Cleaning up session (cleanup behaviour: {behaviour}, result: {Result})");

            // OnCleaningUp is raised before Dispose below clears its handlers. After this call,
            // the setting-up, completion, cleaning-up and cancel events no longer reach their
            // earlier subscribers.
            OnCleaningUp?.Invoke();

            switch (Result)
            {
                case SessionResult.Successful:
                    // Only a successful Execute shows the Finalizing status text.
                    UpdateSessionStatus(SharedResources.Resources.SharedResource.Finalizing);
                    break;
                default:
                    break;
            }

            Dispose();

            // Always reports true, which lets the communicator session go on to release its
            // communicator.
            return Task.FromResult(true);
        }
    }
}
