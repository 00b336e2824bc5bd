/*
 * Flashes firmware to a device's bootloader over the session transport. Execute wraps the firmware
 * content in an ARM or PIC Intel HEX reader and validates it. For PIC it first queries the
 * bootloader size, patches the file with that size and initializes the bootloader. It then streams
 * records one at a time through the BootloaderCommunicator until an empty record comes back.
 * Progress and a remaining-time estimate go out through both UpdateSessionStatus and
 * OnProgressChange, at most once per five-second window.
 */
using SharedCore.Analytics;
using SharedCore.Logging;
using SharedCore.Sessions.Transports;
using SharedCore.Settings;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;
using DalviDex.AssistedLiving.DigitalKey.Model;
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;
using SharedCore.Time;
using System.Net.Http;
using SharedResources.Resources;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// Bootloader session.
    /// </summary>
    internal class BootloaderSession : AbstractCommunicatorSession<BootloaderCommunicator, BootloaderProtocol>
    {
        #region OBSERVABLE PROPERTIES
        /// Observable progress changes...
        public event Action<int, TimeSpan> OnProgressChange;
        #endregion

        #region PRIVATE PROPERTIES
        private readonly string DEBUG_TAG = "BootloaderSession";
        /// <summary>
        /// Supplies both the raw content and the architecture that decides which Intel HEX parser
        /// is used; Execute throws if its content is null.
        /// </summary>
        private readonly FirmwareFile FirmwareFile;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// The communicator is built here around the given transport and handed to the base
        /// session, and Execute reaches it through the base's Communicator.
        /// </summary>
        internal BootloaderSession(AbstractSessionTransport transport, FirmwareFile file, ISettingsManager settings, IAnalytics analytics) : base(
            new BootloaderCommunicator(transport), 
            settings, 
            analytics
        )
        {
            Logger.Debug(DEBUG_TAG, "Created!");
            FirmwareFile = file;
        }
        #endregion

        #region EXECUTE PIPELINE
        protected override async Task<bool> Execute()
        {
            Logger.Debug(DEBUG_TAG, "Executing!");

            /// Update status...
            UpdateSessionStatus(SharedResource.PreparingForFirmwareUpgrade, false);

            if (FirmwareFile.FileContent == null)
            {
                throw new ArgumentNullException("No firmware content available");
            }

            // Any architecture other than Arm or Pic fails the upgrade here, before anything is
            // sent to the device.
            AbstractIntelHexFile intelHexFile;
            switch (FirmwareFile.ArchitectureType)
            {
                case FirmwareArchitectureType.Arm:
                    Logger.Debug(DEBUG_TAG, "Creating IntelHex-file for ARM!");
                    intelHexFile = new ArmIntelHexFile(FirmwareFile.FileContent.Content);
                    break;
                case FirmwareArchitectureType.Pic:
                    Logger.Debug(DEBUG_TAG, "Creating IntelHex-file for PIC!");
                    intelHexFile = new PicIntelHexFile(FirmwareFile.FileContent.Content);
                    break;
                default:
                    Logger.Warn(DEBUG_TAG, "Failed creating IntelHex file -- unsupported type: " + FirmwareFile.ArchitectureType.ToString());
                    throw new DigitalKeyException(DigitalKeyErrorCode.LegacyFirmwareUpgradeFailed, "Unsupported type: " + FirmwareFile.ArchitectureType.ToString());
            }

            /// "Double-check" compatibility...
            Logger.Debug(DEBUG_TAG, "Ensure IntelHex-file is valid!");
            // A file that fails its own validity check aborts the session with a plain Exception
            // rather than a DigitalKeyException.
            if(!intelHexFile.CheckValidFile())
            {
                throw new Exception("Created IntelHex-file is invalid!");
            }

            /// Give the application a chance to do other job...
            await Task.Delay(100);

            /// Communicate with device to initiate bootloader...
            if(intelHexFile is PicIntelHexFile)
            {
                Logger.Info(DEBUG_TAG, "Extract boot-loader size..");
                // Fallback used when the device can't report its size; a failed query is logged
                // and the upgrade continues with this value.
                var bootLoaderSize = 1234;
                try
                {
                    bootLoaderSize = await Communicator.GetBootloaderSize();
                }
                catch(Exception e)
                {
                    Logger.Error(DEBUG_TAG, $"Silently failed extracting boot loader size... ignore and proceed: {e}", e);
                }
                
                Logger.Debug(DEBUG_TAG, "Applying patch to PIC IntelHex-file using boot-loader size: " + bootLoaderSize );
                // PatchFile runs before GetFirstRecord, so any change it makes to the records is
                // in place when the transfer starts.
                intelHexFile.PatchFile(bootLoaderSize);

                Logger.Debug(DEBUG_TAG, "Initializing BootloaderComm");
                // A false result from InitBoot stops the upgrade; ARM files skip this whole block
                // and go straight to the transfer.
                var ok = await Communicator.InitBoot();
                if(!ok)
                {
                    throw new DigitalKeyException(DigitalKeyErrorCode.LegacyFirmwareUpgradeFailed, "Failed initializing communicator!");
                }
            }               
            
            /// [!!!] Start the actual transfer of data, one record at a time...
            Logger.Info(DEBUG_TAG, "Start the actual transfer of data, one record at a time...");
            UpdateSessionStatus(SharedResource.StartingFirmwareUpgradeDataTransfer, false);

            /// Get the first record...
            var record = intelHexFile.GetFirstRecord() ;
            var done = false;

            // Tick value at the start of the current estimation window; zero means no window has
            // started yet.
            var dateTimeEstimateLastReference = 0L;
            var nbrOfTransferredRecordsSinceLastReference = 0;

            // Taken once, up front, as the denominator for both the percentage and the
            // records-remaining estimate.
            var totalNbrOfRecords = intelHexFile.GetNbrOfRecords();  
            var nbrOfSentRecords = 0;
            while (!done)
            {
                try
                {
                    // The first record is sent before any end check, so the loop always sends at
                    // least one record.
                    var resp = await Communicator.SendLine(record);
                    if(!resp)
                    {
                        throw new DigitalKeyException(DigitalKeyErrorCode.LegacyFirmwareUpgradeFailed, "Failed sending data-chunk (record: " + intelHexFile.CurrentRecordIndex + ") to boot-loader!");
                    }                    
                }
                catch (Exception e)
                {
                    // The specific failure thrown just above is caught here too, so callers see
                    // this generic message with that exception as the inner one.
                    throw new DigitalKeyException(DigitalKeyErrorCode.LegacyFirmwareUpgradeFailed, "Failed sending data to boot-loader!", e);
                }

                /// Calculate the progress...
                var progress = (int)((++nbrOfSentRecords * 100d) / totalNbrOfRecords);

                /// Remember the first reference in time...
                if(dateTimeEstimateLastReference == 0)
                {
                    // The window starts after the first record has been sent, while the record
                    // counter still includes that record.
                    dateTimeEstimateLastReference = TimeManager.GetTimeLocal().Ticks;
                }

                /// Increment the number of transferred records 
                ++nbrOfTransferredRecordsSinceLastReference;

                /// Work out estimate time for completed transfer from the given reference...
                var currTimeTicks = TimeManager.GetTimeLocal().Ticks;
                // Elapsed 100-nanosecond ticks since the window began; nothing is reported until
                // this exceeds 50,000,000 ticks.
                var diffSinceLastReference = currTimeTicks - dateTimeEstimateLastReference;

                /// Re-estimate completion time at an 5 second interval
                if(diffSinceLastReference > 50000000)
                {
                    var nbrOfRecordsRemaining = totalNbrOfRecords - nbrOfSentRecords;
                    // Average ticks per record in the window times the records left, using integer
                    // division; e.g. 60,000,000 ticks over 300 records is 200,000 per record, and
                    // with 1,200 records left that gives 240,000,000 ticks, i.e. 24 seconds.
                    var ticksRemaining = (diffSinceLastReference / nbrOfTransferredRecordsSinceLastReference) * nbrOfRecordsRemaining;
                    var timeRemainingForCompletedTransfer = TimeSpan.FromTicks(ticksRemaining);

                    /// Update and clear...
                    dateTimeEstimateLastReference = currTimeTicks;
                    // Resetting both values starts a new window, so each estimate reflects only
                    // the most recent rate rather than the average since the start.
                    nbrOfTransferredRecordsSinceLastReference = 0;

                    Logger.Info(DEBUG_TAG, "Data transfer progress: " + progress + "%, estimate time for completion: " + timeRemainingForCompletedTransfer.ToString());
                    var text = SharedResource.OngoingFirmwareUpgradeDataTransfer;
                    // The remaining-time line is appended only when the estimate isn't
                    // TimeSpan.MaxValue, and only its Minutes and Seconds components are
                    // formatted.
                    if(timeRemainingForCompletedTransfer != TimeSpan.MaxValue)
                    {
                        text += Environment.NewLine;
                        text += string.Format(SharedResource.EstimateTimeRemaining, timeRemainingForCompletedTransfer.Minutes, timeRemainingForCompletedTransfer.Seconds);
                    }
                    // The percentage is truncated: e.g. 37 of 400 records gives 3700 / 400 = 9.25,
                    // which is reported as 9.
                    UpdateSessionStatus(text, false, progress);
                    OnProgressChange?.Invoke(progress, timeRemainingForCompletedTransfer);
                }

                /// Get the next record...
                record = intelHexFile.GetNextRecord();

                /// Check if we're done...
                if(record.Length == 0)
                {
                    // A zero-length record from GetNextRecord marks the end of the file; that
                    // empty record is never sent.
                    done = true;
                }
            }

            Logger.Info(DEBUG_TAG, "Data transfer successful! We're done!");
            return true;
        }
        #endregion

        #region CLEANUP PIPELINE
        /// <summary>
        /// The requested behaviour is ignored: the base cleanup is always called with Gracefully,
        /// whatever the caller passes.
        /// </summary>
        protected override async Task<bool> Cleanup(SessionCleanupBehaviour behaviour = SessionCleanupBehaviour.Gracefully)
        {
            Logger.Info(DEBUG_TAG, "Cleanup session: force transport disconnection!");

            /// Always close down communication gracefully...
            return await base.Cleanup(SessionCleanupBehaviour.Gracefully);
        }
        #endregion

        #region SETUP STATUS
        internal override void SetSettingsUpStatus(bool isRetry, int nbrOfAttemptsLeft)
        {
            // Status shown while the connection is being set up; isRetry selects the reconnect
            // text over the first-connect text.
            var text = isRetry ? SharedResource.TextConnectingAgain : SharedResource.TextConnectingToLock;
            UpdateSessionStatus(text, true);                    
        }

        internal override void SetSetupFailedStatus()
        {
            UpdateSessionStatus(SharedResource.TextFailedToConnect, false);
        }
        #endregion
    }
}
