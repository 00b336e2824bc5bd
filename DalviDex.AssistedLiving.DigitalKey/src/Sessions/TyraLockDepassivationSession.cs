/*
 * Depassivates a lock battery after authentication by repeatedly driving the motor, alternating
 * lock and unlock, and re-reading the lock's information bytes between attempts. Each cycle
 * reports progress and then compares the after-operation battery value with thresholds from the
 * lock model. It stops when the value is good or critical, asks the user to continue at the
 * attempt limit, or gives up if the value drops. The end of each drive is detected through the
 * communicator's lock-controlled event, which releases a wait handle. After the loop the session
 * records analytics, may raise an acute status and files a battery status report.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SharedCore.Logging;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Model;
using Lock = DalviDex.AssistedLiving.DigitalKey.Model.Lock;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    internal class TyraLockDepassivationSession : AbstractAuthenticatedTyraLockSession
    {
        /// <summary>
        /// Selects the drive for the next attempt. It flips after every cycle, so this field
        /// changes while the session runs.
        /// </summary>
        private TyraLockControlType LockControl;

        private List<string> SelectedClientIds { get; set; }

        /// <summary>
        /// These three handlers are delegate fields rather than events, so holders can assign them
        /// directly. Dispose sets all of them to null, so no callbacks follow disposal.
        /// </summary>
        internal EventHandler<DepassivationProgressEventArgs> OnDepassivationProgress;

        internal EventHandler<bool> OnContinueDepassivation;

        internal EventHandler<BatteryStatus> OnCustomBatteryStatus;

        #region Members

        private readonly string DEBUG_TAG = "TyraLockDepassivationSession";

        /// <summary>
        /// Set by LockControlled on every lock-controlled event, whatever e.Success is. The loop
        /// waits on it after each drive command.
        /// </summary>
        private readonly AutoResetEvent LockControlledEventReceived = new AutoResetEvent(false);

        #endregion Members

        #region Constructors

        internal TyraLockDepassivationSession(SharedCore.Sessions.Transports.AbstractSessionTransport transport, List<string> selectedClientIds, string lockId, TyraLockControlType lockControl, IAssistedLivingAuthorization authorization, SharedCore.Settings.ISettingsManager settings, SharedCore.Analytics.IAnalytics analytics, ModelManager model, SharedCore.Device.INativeImplementations native)
            : base(transport, lockId, authorization, settings, analytics, model, native)
        {
            Logger.Debug(DEBUG_TAG, "Created!");

            LockControl = lockControl;
            SelectedClientIds = selectedClientIds;

            Communicator.OnLockControlled += (sender, e) => LockControlled(e);
        }

        #endregion Constructors

        #region Methods

        public override void Dispose()
        {
            base.Dispose();

            this.OnDepassivationProgress = null;
            this.OnContinueDepassivation = null;
            this.OnCustomBatteryStatus = null;

        }

        private void LockControlled(LockControlledEventArgs e)
        {
            Logger.Debug(DEBUG_TAG, "Received lock controlled event with success == " + e.Success);

            LockControlledEventReceived.Set();
        }
        #region Session implementation

        protected override Task ExecutePreAuthenticatedSession()
        {
            return Task.CompletedTask;
        }

        protected override async Task ExecuteAuthenticatedSession()
        {
            Logger.Debug(DEBUG_TAG, "Executing authenticated session");

            Logger.Debug(DEBUG_TAG, "Depassivation is starting.");

            Lock selectedLock = await GetLockObject();

            byte[] information = await Communicator.GetInformation();

            // Temperature is read only when the information version byte is 2 or higher and the
            // model's protocol is LockProtocolType.Tyra. Otherwise every temperature value stays
            // null.
            bool supportsTemperature = information[TyraLockInformationPosition.Version] >= 2 && selectedLock.Protocol == LockProtocolType.Tyra;

            // A zero depassivation level in the model falls back to 190. The loop's good threshold
            // is this value plus 10 (200 with the default), and the after-value must be strictly
            // above it.
            int goodBatteryValue = selectedLock.BatteryDepassivationLevel != 0 ? selectedLock.BatteryDepassivationLevel : 190;
            int criticalBatteryValue = selectedLock.BatteryLevelCritical;

            // Milliseconds. Each cycle waits this long twice, once after the drive completes and
            // once after evaluation, so a cycle takes at least 6 s plus the drive time.
            int intervallBetweenDepassivationAttempts = 3000;
            int currentDepassivationCount = 0;
            int maxDepassivationAttempts = 30;
            // The starting values are the baseline for the improvement and decline checks. The
            // last-known values feed progress, analytics and the final report.
            byte startingBeforeBatteryValue = information[TyraLockInformationPosition.BatteryBefore];
            byte startingAfterBatteryValue = information[TyraLockInformationPosition.BatteryAfter];
            byte lastKnownBeforeBatteryValue = information[TyraLockInformationPosition.BatteryBefore];
            byte lastKnownAfterBatteryValue = information[TyraLockInformationPosition.BatteryAfter];
            int? lastKnownTemperature = supportsTemperature ? (int?)information[TyraLockInformationPosition.Temperature] : null;

            bool performDepassivation = true;

            OnContinueDepassivation?.Invoke(this, false); // Just setting to false here in case we want to reuse this session for another depassivation in the future.

            if (IsCancelled)
            {
                performDepassivation = false;
            }

            // This first progress report shows count 1 with the initial after-value before any
            // drive has run. The first loop iteration then reports count 1 again with fresh data.
            OnDepassivationProgress?.Invoke(this, new DepassivationProgressEventArgs { Count = 1, MaxCount = maxDepassivationAttempts, CurrentBatteryValue = lastKnownAfterBatteryValue });

            // this while loop is required as we will restart the process if something
            // fails, as depassivation usually is not 100% and we should run it again
            // as it won't cause harm to the unit!
            while (performDepassivation)
            {
                currentDepassivationCount++;

                // Tyra doesn't support reference drive anymore, use depassivation instead.
                switch (LockControl)
                {
                    // Any other control value sends no command but still waits for the
                    // lock-controlled event, so that attempt ends only when the event arrives or
                    // 30 s pass.
                    case TyraLockControlType.Lock:
                        Logger.Debug(DEBUG_TAG, $"Attepmting depassivation with {LockControl.ToString()}");
                        await Communicator.Lock();
                        break;

                    case TyraLockControlType.Unlock:
                        Logger.Debug(DEBUG_TAG, $"Attepmting depassivation with {LockControl.ToString()}");
                        await Communicator.Unlock();
                        break;
                }

                Logger.Debug(DEBUG_TAG, $"Awaiting lock control event!");
                // A 30 s timeout leaves the loop at once. It skips the progress report, the
                // cancellation check and the drive flip, and the session goes on to analytics and
                // the report with the previous readings.
                bool timedOut = await Task.Run(() => !LockControlledEventReceived.WaitOne(TimeSpan.FromSeconds(30)));
            
                if(timedOut)
                {
                    Logger.Debug(DEBUG_TAG, "Depassivation attempt reporting timeout on LockControl, abort and resume LockControlSession");
                    break;
                }

                await Task.Delay(intervallBetweenDepassivationAttempts);

                byte[] currentInformation = await Communicator.GetInformation();

                lastKnownBeforeBatteryValue = currentInformation[TyraLockInformationPosition.BatteryBefore];
                lastKnownAfterBatteryValue = currentInformation[TyraLockInformationPosition.BatteryAfter];
                lastKnownTemperature = supportsTemperature ? (int?)currentInformation[TyraLockInformationPosition.Temperature] : null;

                // A starting byte of 255 is treated as a placeholder, and the baseline is replaced
                // with this fresh reading. This is re-checked each cycle, so a baseline that stays
                // 255 keeps being replaced.
                if(startingAfterBatteryValue == 255 || startingBeforeBatteryValue == 255)
                {
                    Logger.Debug(DEBUG_TAG, $"Detected hardcoded battery values, proberly after battery change, resetting starting values to correct values.");
                    startingBeforeBatteryValue = currentInformation[TyraLockInformationPosition.BatteryBefore];
                    startingAfterBatteryValue = currentInformation[TyraLockInformationPosition.BatteryAfter];
                }

                OnDepassivationProgress?.Invoke(this, new DepassivationProgressEventArgs { Count = currentDepassivationCount, MaxCount = maxDepassivationAttempts, CurrentBatteryValue = lastKnownAfterBatteryValue });

                // The checks are ordered (good, then critical, then the attempt limit, then
                // decline), and the first match ends the loop. For example, with a good level of
                // 190, an after-value of 201 stops as Normal but 200 does not.
                if (lastKnownAfterBatteryValue > goodBatteryValue + 10)
                {
                    Logger.Debug(DEBUG_TAG, $"BatteryValue {lastKnownAfterBatteryValue} is considered good, depassivation can end.");

                    OnCustomBatteryStatus?.Invoke(this, BatteryStatus.Normal);

                    performDepassivation = false;
                }

                else if (lastKnownAfterBatteryValue < criticalBatteryValue)
                {
                    Logger.Debug(DEBUG_TAG, $"BatteryValue {lastKnownAfterBatteryValue} is considered too bad, depassivation will not help.");

                    OnCustomBatteryStatus?.Invoke(this, BatteryStatus.Critical);

                    performDepassivation = false;
                }

                // this is to prevent dead batteries from draining. This is a disaster scenario and eed to be handled as this is mission critical.
                else if (currentDepassivationCount >= maxDepassivationAttempts)
                {
                    // At the 30th attempt, a gain of at least 4 over the baseline asks the user to
                    // continue (for example, from 170 to 174). Smaller gains report Critical and
                    // false.
                    if (lastKnownAfterBatteryValue - startingAfterBatteryValue >= 4)
                    {
                        Logger.Debug(DEBUG_TAG, $"Max depassivation attempts reached. Battery has improved with {lastKnownAfterBatteryValue - startingAfterBatteryValue} points, Last known BatteryValue {lastKnownAfterBatteryValue}, asking user if they want to contiue.");

                        OnContinueDepassivation?.Invoke(this, true);

                        performDepassivation = false;
                    }
                    else
                    {
                        Logger.Debug(DEBUG_TAG, $"Max depassivation attempts reached. Last known BatteryValue {lastKnownAfterBatteryValue}, depassivation can end.");

                        OnCustomBatteryStatus?.Invoke(this, BatteryStatus.Critical);
                        OnContinueDepassivation?.Invoke(this, false);

                        performDepassivation = false;
                    }
                }

                // if its not going to improve in the first five cycles, do not waste time nor drain battery...
                else if (currentDepassivationCount > 5 && lastKnownAfterBatteryValue < startingAfterBatteryValue - 7)
                {
                    // This branch applies only after attempt 5, when the value has fallen more
                    // than 7 below the baseline. For example, with a baseline of 180 a reading of
                    // 172 or lower stops the loop.
                    Logger.Debug(DEBUG_TAG, $"5 depassivation attempts reached. Starting BatteryValue was: {startingAfterBatteryValue} Last known BatteryValue {lastKnownAfterBatteryValue}, depassivation ending, dont want to kill the battery.");

                    OnCustomBatteryStatus?.Invoke(this, BatteryStatus.Critical);

                    performDepassivation = false;
                }

                Logger.Debug(DEBUG_TAG, $"Depassivation cycle is complete, Count: {currentDepassivationCount}, Last known battery value: {lastKnownAfterBatteryValue}, Should run another cycle: {performDepassivation}.");

                await Task.Delay(intervallBetweenDepassivationAttempts);

                // Cancellation is checked once per cycle, after the second delay, and once before
                // the loop. A cancel can therefore take up to a full cycle to take effect.
                if (IsCancelled)
                {
                    performDepassivation = false;

                    Logger.Debug(DEBUG_TAG, $"Depassivation cancelled by user at attempt {currentDepassivationCount}");
                }

                // The drive flips on every completed cycle, including the last one, so afterwards
                // LockControl is the opposite of the final drive.
                if(this.LockControl == TyraLockControlType.Lock)
                {
                    this.LockControl = TyraLockControlType.Unlock;
                }
                else
                {
                    this.LockControl = TyraLockControlType.Lock;
                }
            }

            analyticsManager.TrackEvent("Lock Battery depassivation completed", new Dictionary<string, string> { { "Battery Start value", startingAfterBatteryValue.ToString() }, { "Battery End value", lastKnownAfterBatteryValue.ToString() }, { "Count", currentDepassivationCount.ToString() } });

            if (lastKnownAfterBatteryValue < criticalBatteryValue)
            {
                // Raising the communicator's event here also runs LockControlled and sets the wait
                // handle. An AutoResetEvent stays set until a wait consumes it.
                Communicator.OnLockControlled?.Invoke(this, new LockControlledEventArgs { Success = true, LockEngineControlSuccessfull = false });
            }
            else if (selectedLock.SupportsBatteryLevelDisastrous)
            {
                // Acute is raised when either reading is below its model threshold. It is checked
                // only when the after-value is not below critical and the model supports the
                // disastrous levels.
                if (lastKnownBeforeBatteryValue < selectedLock.BatteryLevelDisastrousBeforeLockOperation || lastKnownAfterBatteryValue < selectedLock.BatteryLevelDisastrousAfterLockOperation)
                {
                    OnCustomBatteryStatus?.Invoke(this, BatteryStatus.Acute);
                    analyticsManager.TrackEvent("Detected ACUTE battery status in lock during Depassivation.", new Dictionary<string, string> { { "Battery value before", lastKnownBeforeBatteryValue.ToString() }, { "Battery value after", lastKnownAfterBatteryValue.ToString() } });
                    Logger.Debug(DEBUG_TAG, $"Battery status is considered ACUTE since, Before value: {lastKnownBeforeBatteryValue} < {selectedLock.BatteryLevelDisastrousBeforeLockOperation} After value: {lastKnownAfterBatteryValue} < {selectedLock.BatteryLevelDisastrousAfterLockOperation}");
                }
            }

            Logger.Debug(DEBUG_TAG, "Depassivation is ending, Creating BatteryStatusReport");

            // The report carries the last readings, which after a timeout break come from the
            // previous cycle or from the initial information.
            CreateLockReport(new BatteryStatusLockReport { ValueBefore = lastKnownBeforeBatteryValue, ValueAfter = lastKnownAfterBatteryValue, BatteryDepassivationAttempts = currentDepassivationCount, TemperatureCelsius = lastKnownTemperature });
        }

        protected override Task ExecutePostAuthenticatedSession()
        {
            return Task.CompletedTask;
        }

        #endregion Session implementation

        #endregion Methods
    }
}
